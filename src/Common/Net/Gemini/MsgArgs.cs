/*
 * Event arguments carrying a single function name, fixed at construction and read through
 * FuncName.
 */
using System;

namespace Common.Net.Gemini
{
    /// <summary>
    /// 消息参数
    /// </summary>
    public class MsgArgs : EventArgs
    {
        private string mFuncName;
        /// <summary>
        /// 构造函数
        /// </summary>
        public MsgArgs(string func)
        {
            // Stored as given, null included.
            mFuncName = func;
        }

        /// <summary>
        /// 属性FuncName可空引用返回包装类提供
        /// </summary>
        public string FuncName
        {
            get
            {
                return this.mFuncName;
            }
        }
    }
}
