/*
 * Holds a begin/end pair of integer source offsets, using (-1,-1) as the marker for a position
 * that could not be found.
 */
namespace VeldaRen.htmlParser 
{
	public struct Pair 
	{
		private int begin;
		private int end;
		
		public Pair (int begin, int end)
		{
			this.begin = begin;
			this.end = end;
		}
		
		public int Begin 
		{
			get{return begin;}
			set{begin = value;}
		}
		public int End 
		{
			get{return end;}
			set{end = value;}
		}
		
		public override string ToString()
		{
			return "<"+begin+","+end+">";
		}
		
		public bool isEqual(Pair P)
		{
			return (P.Begin == Begin)&(P.End == End);
		}
		
		public Pair Error()
		{
			return new Pair(-1,-1);
		}
		
		/// <summary>
		/// Either side being -1 counts as an error, so a half-valid pair is rejected.
		/// </summary>
		public bool isError()
		{
			return (Begin == -1) | (End == -1);
		}
	}
}
