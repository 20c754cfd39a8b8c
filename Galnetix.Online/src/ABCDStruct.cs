/*
 * Groups four unsigned 32-bit words, A through D, into one value.
 */
namespace Galnetix.Online
{
	struct ABCDStruct
	{
		public uint A;
		public uint B;
		public uint C;
		public uint D;
	}
}
