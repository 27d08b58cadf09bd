/*
 * Pairs a sent request message with its success and error callbacks. GeminiRPC can then resend it
 * after a reconnect and route the reply whose seq id matches.
 */
using System;
using System.Collections.Generic;

namespace Common.Net.Gemini
{
    /// <summary>
    /// 序列id封装
    /// </summary>
    class GeminiRequest
    {
        GeminiMsg _msg;
        Action<List<object>> _callback;
        Action<int> _onError;

       public GeminiRequest(GeminiMsg msg, Action<List<object>> callback, Action<int> OnError)
        {
            _msg = msg;
            _callback = callback;
            _onError = OnError;
        }

        public int SeqID
        {
            get
            {
                // Without a message this reports -1, a value IncreaseSeqID never issues.
                return _msg == null ? -1 : _msg.SeqID;
            }
        }

        /// <summary>
        /// 属性Msg可空引用返回包装类提供
        /// </summary>
        public GeminiMsg Msg
        {
            get
            {
                return _msg;
            }

        }

        /// <summary>
        /// 属性Callback可空引用返回包装类提供
        /// </summary>
        public Action<List<object>> Callback
        {
            get
            {
                return _callback;
            }
        }

        /// <summary>
        /// 属性OnError可空引用返回包装类提供
        /// </summary>
        public Action<int> OnError
        {
            get
            {
                return _onError;
            }
        }
    }
}
