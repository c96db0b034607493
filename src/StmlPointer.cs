/*
 * Looks up elements of the reference XmlDocument and reads the begin/end offsets stored on their
 * child nodes, returning them as Pair values or widening them to the surrounding angle brackets in
 * the lowered source. Lookups that fail on a missing node or a non-numeric attribute return
 * (-1,-1) instead of throwing, except in Text.
 */
using System;
using System.Collections;
using System.Xml;
using VeldaRen.htmlParser;

namespace VeldaRen.htmlParser 
{
	/// <summary>
	/// Maps positions in the reference document back onto the HTML source it was built from;
	/// htmlString must be the same source text, since every offset is read against it.
	/// It is kept lowered, as SrcPreLexer read it, so names compare with the reference's names.
	/// </summary>
	public class StmlPointer 
	{
		private string htmlString = "";
		private XmlDocument refDoc  = null;
		
		public StmlPointer (string htmlString, XmlDocument refDoc)
		{
			this.htmlString = new SrcPreLexer().toLower(htmlString);
			this.refDoc = refDoc;
		}
		
		public XmlElement TagPointer(string id)
		{
			// XmlDocument.GetElementById returns null when nothing matches, and it only recognises
			// attributes declared as ID type in the document's DTD.
			return refDoc.GetElementById(id);
		}

		public Pair StartTagName(XmlElement xe)
		{
			int begin;
			int end;
			
			try
			{
				// A missing tagName node makes SelectSingleNode return null, and the resulting
				// exception is caught below along with any conversion failure.
				begin = Convert.ToInt32(xe.SelectSingleNode("tagName/@begin").Value);
				end = Convert.ToInt32(xe.SelectSingleNode("tagName/@end").Value);
			}
			catch (Exception)
			{
				return new Pair(-1,-1);
			}
			return new Pair(begin,end);
		}
		

		
		public Pair EndTagName(XmlElement xe)
		{
			int begin;
			int end;
			
			try
			{
				begin = Convert.ToInt32(xe.SelectSingleNode("endTag/@begin").Value);
				end = Convert.ToInt32(xe.SelectSingleNode("endTag/@end").Value);
			}
			catch (Exception)
			{
				return new Pair(-1,-1);
			}

			return new Pair(begin,end);
		}
		
		public Pair TagBrackets(XmlElement xe)
		{
			int begin = -1;
			int end = -1;

			int nameBegin = StartTagName(xe).Begin;
			int nameEnd = EndTagName(xe).End;
			// A zero or -1 offset is treated as "no position", so a name beginning at index 0 of
			// the source, or a missing name, gives (-1,-1).
			if ((nameBegin > 0) & (nameEnd > 0))
			{
				// From the start tag's name the search goes back to its "<", and from the end
				// tag's name forward to the next ">", so the pair covers the whole element; with
				// name offsets 1 and 7 in "<p>hi</p>", this gives (0,8).
				begin = BackIndexOf(htmlString, '<', nameBegin);
				end = htmlString.IndexOf('>', nameEnd);
			}
			if ((begin == -1) | (end == -1))
			{
				begin = -1;
				end = -1;
			}

			return new Pair(begin,end);
		}
		
		public Pair StartTagBrackets(XmlElement xe)
		{
			int begin = -1;
			int end = -1;

			int nameBegin = StartTagName(xe).Begin;
			int nameEnd = StartTagName(xe).End;
			if ((nameBegin > 0) & (nameEnd > 0))
			{
				begin = BackIndexOf(htmlString, '<', nameBegin);
				end = htmlString.IndexOf('>', nameEnd);
			}
			if ((begin == -1) | (end == -1))
			{
				begin = -1;
				end = -1;
			} 

			return new Pair(begin,end);
		}
		
		public Pair EndTagBrackets(XmlElement xe)
		{
			int begin = -1;
			int end = -1;

			int nameBegin = EndTagName(xe).Begin;
			int nameEnd = EndTagName(xe).End;
			if ((nameBegin > 0) & (nameEnd > 0))
			{
				begin = BackIndexOf(htmlString, '<', nameBegin);
				end = htmlString.IndexOf('>', nameEnd);
			}
			if ((begin == -1) | (end == -1))
			{
				begin = -1;
				end = -1;
			}
			
   			return new Pair(begin,end);
		}
		
		public Pair AttrValue(XmlElement xe, string attrName)
		{
			int begin;
			int end;
			
			try
			{
				// A name holding a single quote would end the quoted XPath literal below, so
				// (-1,-1) is returned without querying.
				if (attrName.IndexOf('\'') >= 0) return new Pair(-1,-1);
				begin = Convert.ToInt32(xe.SelectSingleNode("srcAttr[@attrName='"+attrName+"']/@begin").Value);
				end = Convert.ToInt32(xe.SelectSingleNode("srcAttr[@attrName='"+attrName+"']/@end").Value);
			}
			catch (Exception)
			{
				return new Pair(-1,-1);
			}
			
			return new Pair(begin,end);
		}

		public Pair AttrName(XmlElement xe, string attrName)
		{
			Pair valuePair = AttrValue(xe,attrName);
	
			if (valuePair.isError()) 
				return valuePair.Error();	
			
			// When the stored begin already points at the name, the value pair is returned as is;
			// otherwise the name is searched for backwards from that begin.
			if (htmlString.Substring(valuePair.Begin,attrName.Length) == attrName)
			{
				return valuePair;
			}
			else
			{
				int begin = BackIndexOf(htmlString,attrName,valuePair.Begin);
				// The end is inclusive: in "<a href="x">" with a value begin of 9, the search
				// finds "href" at 3 and returns (3,6).
				int end = begin + attrName.Length - 1;
				Pair pair = new Pair(begin,end);
					
				if (pair.isError()) 
					return pair.Error();
				else
					return new Pair(begin,end);
			}
		}

		public ArrayList Text(XmlElement xe)
		{
			ArrayList textPairs = new ArrayList();
			int begin;	
			int end;
	
			XmlNodeList refs = xe.SelectNodes("text");
			
			foreach (XmlNode n in refs)
			{
				// Unlike the other lookups, a missing or non-numeric offset here throws out to the
				// caller.
				begin =  Convert.ToInt32(n.SelectSingleNode("@begin").Value);
				end =  Convert.ToInt32(n.SelectSingleNode("@end").Value);
				textPairs.Add(new Pair(begin,end));
			}
			
			return textPairs;
		}

		private int BackIndexOf(string s, char c, int startPosition)
		{
			try
			{
				// The scan includes startPosition itself; a start outside the string throws and is
				// reported as -1.
				for (int i=startPosition; i>=0; i--) 
					if (s[i] == c) return i;
			}
			catch (Exception)
			{
				return -1;
			}
			return -1;
		}

		private int BackIndexOf(string s, string c, int startPosition)
		{
			try
			{
				// A position where c would run past the end of s throws, which ends the whole
				// search with -1.
				for (int i=startPosition; i>=0; i--) 
					if (s.Substring(i,c.Length) == c) return i;
			}
			catch (Exception)
			{
				return -1;
			}		
			return -1;
		}

	}
}
