using System;

namespace UnityORM
{
	public class SqliteException : Exception
	{
		private int errorCode;

		/// <summary>
		/// The code is appended to the message, so "busy" with code 5 gives "busy(ErrorCode:5)".
		/// </summary>
		public SqliteException(int errorCode, string message) : base(message + "(ErrorCode:" + errorCode + ")")
		{
			this.errorCode = errorCode;
		}

		public int ErrorCode
		{
			get
			{
				return errorCode;
			}
		}
	}

}
