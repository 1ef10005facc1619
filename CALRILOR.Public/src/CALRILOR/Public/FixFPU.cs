using System.Runtime.InteropServices;

namespace CALRILOR.Public
{
	/// <summary>
	/// Summary description for FixFPU.
	/// </summary>

	public class FixFPU
	{
		public const int _RC_NEAR =  0x00000000;
		public const int _PC_53 =    0x00010000;
		public const int _EM_INVALID =   0x00000010;
		public const int _EM_UNDERFLOW = 0x00000002; 
		public const int _EM_ZERODIVIDE =    0x00000008; 
		public const int _EM_OVERFLOW =  0x00000004;  
		public const int _EM_INEXACT =   0x00000001;                         
		public const int _EM_DENORMAL =  0x00080000; 
		/// <summary>
		/// Round to nearest, 53-bit precision, with every floating-point exception masked; the
		/// flags are disjoint bits, so adding them equals OR-ing them.
		/// </summary>
		public const int _CW_DEFAULT = (_RC_NEAR + _PC_53 + _EM_INVALID + _EM_ZERODIVIDE + _EM_OVERFLOW + _EM_UNDERFLOW + _EM_INEXACT + _EM_DENORMAL);

		/* This is a hack which invokes the  msvcrt _controlfp to return the register identified */
		/* by the mask parameter and then combines this with the value in the new parameter as specified */
		/* by the mask */
		/* What a misleading method name - it is nothing to do with the setting the status word and all */
		/* the bits in the control word are significant! */

	     [DllImport("msvcr70.dll", CallingConvention=CallingConvention.Cdecl)]
             public static extern int _controlfp( 
                      int n, 
                      int mask); 

             // Call this method instead to reset the FPU.  
             // In the general case, need to decode the bit pattern and compare explicitly with pass / fail criteria
             public static void ResetFPU()
             {
                // A mask of 0xfffff writes all twenty low control bits from _CW_DEFAULT and does
                // not merge with the current settings.
                _controlfp(FixFPU._CW_DEFAULT, 0xfffff);
             }   

}
}
