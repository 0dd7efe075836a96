/*
 * Declares structs with sequential layout for native interop: a POINT of two ints, a RECT of four
 * int edges, and MINMAXINFO made of five POINTs.
 */
using System.Runtime.InteropServices;

namespace AlnoZa.Utils
{    
    /// <summary>
    /// LayoutKind.Sequential lays fields out in declaration order, so reordering or inserting
    /// fields would shift every native offset after that point.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MINMAXINFO {
    	/// POINT->tagPOINT
    	public POINT ptReserved;
    	
    	/// POINT->tagPOINT
    	public POINT ptMaxSize;
    	
    	/// POINT->tagPOINT
    	public POINT ptMaxPosition;
    	
    	/// POINT->tagPOINT
    	public POINT ptMinTrackSize;
    	
    	/// POINT->tagPOINT
    	public POINT ptMaxTrackSize;
    }
    
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT {
        /// <summary>
        /// x comes before y, and each is a 32-bit int, so one POINT takes 8 bytes.
        /// </summary>
        public int x;
        public int y;
    }
    
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT {
        /// int
        public int left;
        
        /// int
        public int top;
        
        /// int
        public int right;
        
        /// int
        public int bottom;
    }

}
