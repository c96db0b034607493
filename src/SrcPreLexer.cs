/*
 * Prepares raw HTML for the lexer by lowering its case and overwriting comments, script blocks,
 * one named tag and character entities with spaces. Each blanking method scans forward from a
 * moving position with IndexOf, cuts out the matched span and splices in a run of spaces of the
 * same length, so every later offset still lines up with the input text. The markers searched for
 * are lower case, so toLower has to run before the other methods.
 */
using System;

namespace VeldaRen.htmlParser 
{
	public class SrcPreLexer 
	{
		public string toLower(string htmlString)
		{
			return htmlString.ToLower();
		}

		public string 	deleteComments(string htmlString)
		{
			bool end = false;
			string front;
			string back;
			string comment;
			string spaceComment = "";
			string finalString = htmlString;
			int pos = 0;
			int begin,end2;

			do
			{
				begin = finalString.IndexOf("<!--", pos);
				end2 = finalString.IndexOf("-->", pos);
				// A closing "-->" found before the next "<!--" is stray, so the scan steps past it
				// and changes nothing.
				if ((end2<begin) & (end2>=0)) pos = end2+1;
				else
					if ((begin >= 0) & (end2 >= 0))
					{
						front = finalString.Substring(0,begin);
						back  = finalString.Substring(end2+3);
						int l2 = end2-begin;
						// The span runs from "<!--" through the three characters of "-->"; for
						// "a<!--x-->b", begin is 1, end2 is 6, and the eight characters "<!--x-->"
						// become eight spaces, leaving pos at 9.
						comment = finalString.Substring(begin,l2+3);
						spaceComment = "";
						for (int i=0;i<comment.Length;i++) spaceComment = spaceComment + " ";
						finalString = front + spaceComment + back;
						pos = begin + comment.Length;
					}
					else
						if ((begin >=0) & (end2 <0)) pos = begin+1;
					else
						if ((begin <0) & (end2 >=0)) pos = end2+1;
					else
					{
						end = true;
					}
			}
			while(!end);
			return finalString;
		}

		public string 	deleteScripts(string htmlString)
		{
			bool end = false;
			string front;
			string back;
			string script;
			string spaceScript = "";
			string finalString = htmlString;
			int pos = 0;
			int begin,end2;

			do
			{
				begin = finalString.IndexOf("<script", pos);
				end2 = finalString.IndexOf("</script>", pos);
				if ((end2<begin) & (end2>=0)) pos = end2+1;
				else
					if ((begin >= 0) & (end2 >= 0))
				{
					front = finalString.Substring(0,begin);
					back  = finalString.Substring(end2+9);
					int l2 = end2-begin;
					
					// Nine is the length of "</script>", so the closing tag is blanked along with
					// the script.
					script = finalString.Substring(begin,l2+9);
					spaceScript = "";
					for (int i=0;i<script.Length;i++) spaceScript = spaceScript + " ";
					finalString = front + spaceScript + back;
					pos = begin + script.Length;
				}
				else
					if ((begin >=0) & (end2 <0)) pos = begin+1;
				else
					if ((begin <0) & (end2 >=0)) pos = end2+1;
				else
				{
					end = true;
				}
			}
			while(!end);
			return finalString;
		}

		public string 	deleteTag(string htmlString, string tag)
		{
			bool end = false;
			string front;
			string back;
			string tagText;
			string spaceTag = "";
			string finalString = htmlString;
			int pos = 0;
			int begin,end2;

			do
			{
				begin = -1;
				end2 = -1;
				begin = finalString.IndexOf(tag,pos);
				// The end is the first ">" after the matched tag text, so the whole tag,
				// attributes included, is blanked.
				if (begin >= 0) end2 = finalString.IndexOf(">",begin);
				
				if ((begin >= 0) & (end2 >= 0))
				{
					front = finalString.Substring(0,begin);
					back  = finalString.Substring(end2+1);
					int l2 = end2-begin;
					tagText = finalString.Substring(begin,l2+1);
					spaceTag = "";
					for (int i=0;i<tagText.Length;i++) spaceTag = spaceTag + " ";
					finalString = front + spaceTag + back;
					pos = begin + tagText.Length;
				}
				else
					if ((begin >=0) & (end2 <0)) pos = begin+1;
				else
					if ((begin <0) & (end2 >=0)) pos = end2+1;
				else
				{
					end = true;
				}
			}
			while(!end);
			return finalString;
		}
		
		public string replaceSimbol(string htmlString)
		{
			bool end = false;
			string front;
			string back;
			string simbol;
			string spaceSimbol = "";
			string finalString = htmlString;
			int pos = 0;
			int begin,end2;

			do
			{
				begin = -1;
				end2 = -1;
				begin = finalString.IndexOf('&',pos);

				// The ";" must fall within ten characters counted from the "&" itself, or fewer
				// near the end of the string; "&nbsp;" becomes six spaces.
				if (begin >= 0) end2 = finalString.IndexOf(";",begin,(finalString.Length-begin>10)?10:finalString.Length-begin);
				
				if ((begin >= 0) & (end2 >= 0))
				{
					front = finalString.Substring(0,begin);
					back  = finalString.Substring(end2+1);
					int l2 = end2-begin;
					simbol = finalString.Substring(begin,l2+1);
					spaceSimbol = "";
					for (int i=0;i<simbol.Length;i++) spaceSimbol = spaceSimbol + " ";
					finalString = front + spaceSimbol + back;
					pos = begin + simbol.Length;
				}
				else
					if ((begin >=0) & (end2 <0)) 
					{
						// An "&" with no close enough ";" is replaced by a single space and pos
						// stays put; the next search moves on because that character is now a
						// space.
						front = finalString.Substring(0,begin);
						back = finalString.Substring(begin+1);
						finalString = front + " " + back;
						pos = begin;
					}

				else
					if ((begin <0) & (end2 >=0)) pos = end2+1;
				else
				{
					end = true;
				}
			}
			while(!end);
			return finalString;
		}
		protected void error(string err)
		{
			 // ErrorPreLexerException is the type StmlParser.Parser catches from this stage and
			 // reports as "SrcPreLexer Error".
			 throw new ErrorPreLexerException(err);
		}
	}
}
