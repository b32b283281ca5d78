/*
 * Wraps a numeric error code in an exception: code 1 gets a fixed message, and any other code, say
 * 7, becomes SAN configuration error 7.
 */
using System;
using System.Runtime.Serialization;

namespace IxmeZo.Utility.SANConfig.CommonLib
{
	[Serializable]
	public class SanConfigException : Exception
	{
		public const int ERR_SC_MVFSFILENOTFOUND = 1;

		public SanConfigException(int code)
			: base(code == ERR_SC_MVFSFILENOTFOUND ? "The SNFS file system's name or its memory-mapped status file was not found." : "SAN configuration error " + code)
		{
		}

		protected SanConfigException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
