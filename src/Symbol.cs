/*
 * Defines grammar symbol kinds and a token value that carries a kind, its text and its begin/end
 * offsets in the source. Kinds below lTag (100) are non-terminals and lTag and above are
 * terminals, which IsTerminal and IsNonTerminal test by comparing enum values.
 */
using System;

namespace VeldaRen.htmlParser 
{
	public enum sym {nul, Html, HtmlList, Element, LeftTag, AttrList, RightTag, Epsilon,lTag=100,rTag=200,attr=300,endTag=400,text=500,eof=600,docType=601, comment=602, script=603, dummy=604};	
	public struct Symbol {
		private sym symbolType;		
		private string symbolValue;
		private int srcBegin;
				private int srcEnd;
		
		public Symbol(sym symbolType)
		{
			this.symbolType = symbolType;
			this.symbolValue= ""; 
			// Constructors without offsets set both to 0.
			this.srcBegin = 0;
			this.srcEnd = 0;
		}

		public Symbol(sym symbolType, string symbolValue)
		{
			this.symbolType = symbolType;
			this.symbolValue= symbolValue; 
			this.srcBegin = 0;
			this.srcEnd = 0;
		}

		public Symbol(sym symbolType, string symbolValue, int srcBegin, int srcEnd)
		{
			this.symbolType = symbolType;
			this.symbolValue= symbolValue;
			this.srcBegin = srcBegin;
			this.srcEnd = srcEnd;
		}

		public sym Type 
		{
			get{return symbolType;}
			set{symbolType = value;}
		}

		public string Value 
		{
			get{return symbolValue;}
			set{symbolValue = value;}
		}

		public int Begin 
		{
			get{return srcBegin;}
			set{srcBegin = value;}
		}		
		public int End 
		{
			get{return srcEnd;}
			set{srcEnd = value;}
		}

		public bool IsTerminal()
		{
			if (symbolType >= sym.lTag) return true;
			else return false;
		}

		public bool IsNonTerminal()
		{
			if (symbolType < sym.lTag) return true;
			else return false;
		}

		public bool isEqual(Symbol s)
		{
			// Offsets are not compared, so the same tag at two places counts as equal.
			return ((s.symbolType == this.symbolType) & (s.symbolValue == symbolValue));
		}
		public override string ToString()
		{
			// Symbol(sym.lTag, "p", 1, 1) prints as "{lTag:p:1:1}".
			return "{"+this.symbolType+":"+this.symbolValue+":"+this.srcBegin+":"+this.srcEnd+"}";
		}
	}
}
