using System;
using System.Net.Sockets;

namespace Common.Net.Gemini
{
 	/// <summary>
	/// Message pack processing class overload Exception
	/// </summary>
	class MessagePackException : Exception {
		public  MessagePackException() : base(){
		}

		public MessagePackException(string msg) : base(msg){
		}

		public MessagePackException(string msg, Exception inner):base(msg, inner){
		}


	}
}
