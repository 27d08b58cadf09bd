namespace Common.Log
{
    /// <summary>
    /// Logging sink with separate log, warning and error levels.
    /// </summary>
    interface ILog
    {
        /// <summary>
        /// 打印日志格式化字符串
        /// </summary>
        /// <param name="msg">格式化字符串</param>
        void Log(string msg);

        /// <summary>
        /// 打印告警格式化字符串
        /// </summary>
        /// <param name="msg">格式化字符串</param>
        void Warn(string msg);

        /// <summary>
        /// 打印错误格式化字符串
        /// </summary>
        /// <param name="msg">格式化字符串</param>
        void Error(string msg);
    }
}
