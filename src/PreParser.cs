/*
 * Rewrites a lexer token list in place before parsing. It can delete tokens by type, or by type
 * and value together with the token that follows. It can put a closing tag right after each
 * opening tag of a given name, and it can replace character entities inside text tokens. Each
 * method edits the passed ArrayList directly and moves its index back after a removal, so the
 * element that shifts into the freed slot is also examined. DeleteSimbol does the text rewrite
 * through replySimbol.
 */
using System;
using System.Collections;

namespace VeldaRen.htmlParser
{
	public class PreParser
	{
		public PreParser(){}

		// <script><![CDATA[ ... ;]]></script>
		//
		// <script> ... </script>
		public void DeleteTagsByType(ArrayList tokensList, sym tagType)
		{
			for( int i = 0; i < tokensList.Count; i ++)
				if(((Symbol)tokensList[i]).Type == tagType)
				{
					tokensList.RemoveAt(i);
					// Moving back one keeps the loop from skipping the token that moves into slot
					// i after the removal.
					i --;
				}

		}

		// <style type="text/css"> ... </style>
		// remove <$!-- comment -->
		public void DeleteTagsByTypeAndValue(ArrayList tokensList, sym tagType, string val)
		{
			// The bound Count - 1 makes sure a following token exists for the pair removal, so a
			// match in the last slot is left alone.
			for( int i = 0; i < tokensList.Count - 1; i ++)
			{
				Symbol token = (Symbol)tokensList[i];
				if(token.Type == tagType && token.Value == val)
				{
					// The later index is removed first, so that index i still points at the
					// matching token when it is removed.
					tokensList.RemoveAt(i+1);
					tokensList.RemoveAt(i);
					i --;
				}
			}
		}

		// val = "A" or "P"
		public void CloseOpenedTags(ArrayList tokensList, string val)
		{
			Symbol lTagInPoint = new Symbol(sym.lTag, val);
			Symbol endTagInPoint = new Symbol(sym.endTag, ">");
			Symbol rTagInPoint = new Symbol(sym.rTag, val);
			
			int nextIndex = 0;
			int currentIndex = 0;

			while(true)
			{
				// find <A>
				currentIndex = ListIndexOf(tokensList, lTagInPoint, nextIndex);
				if(currentIndex== -1)  break;
				// Each search resumes from the previous '>', so every opening tag is visited once,
				// and the loop ends when no further opening tag is found.
				nextIndex = currentIndex;

				// find >
				currentIndex = ListIndexOf(tokensList, endTagInPoint, nextIndex);
				if(currentIndex== -1) Error("Invalid tokens List in CloseOpenedTags method");
				nextIndex = currentIndex;

				// insert </A> 
				if( rTagInPoint.isEqual((Symbol)tokensList[nextIndex+1]) == false)
				{
					// For tokens lTag "P", ">", text "x" the result is lTag "P", ">", rTag "P",
					// ">", text "x": the element is closed at once and its following content
					// becomes a sibling. The same two symbol objects are inserted at every site.
					tokensList.Insert( nextIndex+1, rTagInPoint);
					tokensList.Insert( nextIndex+2, endTagInPoint);
				}
			}
		}

		private int ListIndexOf(ArrayList tokensList, Symbol Sym, int startIndex)
		{
			// Stopping three short of the end means a match lies at most at Count - 4, so the '>'
			// found after an opening tag always has a token after it to inspect.
			for( int i=startIndex; i < tokensList.Count-3; i ++)
				if((Sym.isEqual((Symbol)tokensList[i])) == true)
					return i;

			return -1;
		}

		// &nbsp; -> reply
		public void DeleteSimbol(ArrayList tokensList, string reply)
		{
			// The last token of the list is not visited.
			for( int i = 0; i < tokensList.Count-1; i ++)
			{
				Symbol token = (Symbol)tokensList[i];
				if(token.Type == sym.text)
				{
					string newStr = replySimbol(token.Value, reply);
					// replySimbol returns an empty string when there is no '&', so its result is
					// used only when the value holds one. The new token keeps the original Begin
					// and End offsets even though its text length changes.
					if(token.Value.IndexOf('&') >= 0)
					{
						Symbol newSym = new Symbol(sym.text, newStr, token.Begin, token.End);


						tokensList.RemoveAt(i);
						tokensList.Insert(i, newSym);
					} 
				}
			}
		}

		// "abcd&nbsp;efg" -> "abcdefg"
		public string replySimbol(string txt, string repSimbol)
		{
			string ret = txt;
			int indexFrom = 0;
			int currentStart = 0;
			int currentEnd = 0;
			// Stays true only if no '&' is ever found, and in that case the method returns an
			// empty string rather than the input.
			bool noSimbol = true;

			while(true)   // find all symbols
			{
				currentStart = -1;
				currentEnd = -1;
				int length = ret.Length;
				currentStart = ret.IndexOf('&', indexFrom);

				if(currentStart >= 0)
				{
					// The ';' is looked for only within the next 10 characters; for "a&nbsp;b" the
					// '&' is at 1, and the ';' is found at 6.
					int index = length - currentStart > 10 ? 10 : length - currentStart - 1;
					// With length 13 and '&' at 4, the count is 13 - 4 - 1 = 8, covering offsets 5
					// to 12, which is the rest of the string.
					currentEnd = ret.IndexOf(';', currentStart+1, index);
				}

				if(currentStart >= 0 && currentEnd >= 0)   // "&nbsp;"
				{
					string front = ret.Substring(0, currentStart);
					string rear = ret.Substring(currentEnd + 1);

					ret = front + repSimbol + rear;

					// Scanning resumes after the replacement text, so an '&' inside it is kept.
					indexFrom = currentStart + repSimbol.Length;
					noSimbol = false;
				}
				else if (currentStart >= 0 && currentEnd < 0)  // "bbb & ccc" -> "bbb   ccc"
				{
					string front = ret.Substring(0, currentStart);
					string rear = ret.Substring(currentStart + 1);
                    
					ret = front + " " + rear;

					// The '&' is now a space, so restarting at the same offset moves on to the
					// next '&'.
					indexFrom = currentStart;
					noSimbol = false;
				}
                else if (currentStart < 0 && currentEnd >= 0 )
					Error("Error in ReplySymbol method");
                else
					break;
			}

			if(noSimbol)
				ret = "";

			return ret;
		}
		
		protected void Error(string err)
		{
			throw new ErrorPreParserException(err); 
		}
	}
}
