/// <summary>
/// Count equals the number of languages and must stay last.
/// </summary>
public enum LanguageEnum
{
    ZH, //简体中文
    TW, //繁体中文
    EN, //英文

    Count
}
