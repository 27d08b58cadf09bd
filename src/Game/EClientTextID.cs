namespace Game
{
    /// <summary>
    /// ClientTextConfig ids of the login, register, bind and rename error tips. They sit at
    /// 300..308, clear of the ids the code uses as literals (0..240); RENAME_ERROR takes one
    /// format argument.
    /// </summary>
    public enum EClientTextID
    {
        LOGIN_ACCOUNT_NOT_EXIST = 300,
        LOGIN_PASS_ERROR = 301,
        LOGIN_ACCOUNT_BAN = 302,
        GENERAL_ERROR = 303,
        REGISTER_ACCCOUNT_SHORT = 304,
        REGISTER_PNAME_SHORT = 305,
        REGISTER_PASS_SHORT = 306,
        BIND_ACCOUNT_BINDED = 307,
        RENAME_ERROR = 308,
    }
}
