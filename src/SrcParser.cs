/*
 * Runs a table-driven LL(1) parse over the lexer's token list and builds two strings from it.
 * gStack holds grammar symbols, starting with Html over eof. A terminal on top is matched against
 * the current token, and a nonterminal is expanded by SReplace using the case picked by the sum of
 * the two symbols' enum values. While expanding, Parse appends rewritten markup to xmlString and
 * position records for tags, attributes, '>', text and closing tags to refString. tStack holds the
 * names of open tags, and closing tags that are missing or out of order are handled by inserting
 * synthetic rTag and endTag tokens ahead of the current one.
 */
using System;
using System.Collections;

namespace VeldaRen.htmlParser
{
	public class SrcParser
	{
		// ==== ==== ==== ==== ==== ==== ==== ==== ==== ==== ==== ==== 
		// 
		// <html> 》 <Html>
		// <head> 》 <Head>
		// <A> 》  <A>
		// 
		// variable list 
		// 
		// 

		//
		//  saved String variable
		//

		// saved the last saved tag
		private string top;			
		// saved the tags that find '<' not '</'
		private Stack tStack;		

		//
		//  work string variables
		//

		// stores the xml string until now

		private string xmlString;
		
		// stores the refString until now
		private string refString;

		// numberring idNumber
		private int idNumber;

		//
		// work input variables
		//

		// get input string variable
		private ArrayList gString;

		// store the index on gString
		private int gSymbol;

		//
		//  work Stack variables
		//
		private Stack gStack;			// 역추적 Stack

						
		//
		//	work LL(1) table variables
		//

		//             배열의 의미
		// L     [][][]  0: left side of prod;
		// I     [][][]  1: right side of prod;
		// S     [][][]  2: sub of prod;
		// T		[][]	3: right side elements (MAX==3, because max(2) -> 3);
		//
	
		private int gProdLength;
		/// <summary>
		/// gProd[p, s, k] is element k of alternative s of production p. Row 0 and unused
		/// alternatives are filled with nul, and Epsilon as the first element marks an empty
		/// alternative.
		/// </summary>
		private Symbol[,,] gProd;

		//
		// public function ======================================================
		//
		

		// analyze(action)
		public void Parse(ArrayList tokensList)
		{
			// gSymbol, gStack, tStack, idNumber and xmlString are set only by the constructor, so
			// a second call continues from the state the first left. The list must end with an eof
			// token, since the loop reads gString[gSymbol] without a bounds check.
			gString = tokensList;

			gStack.Push(new Symbol(sym.eof));		// $+1
			gStack.Push(new Symbol(sym.Html));		// $+1  : <?xml version="1.0"?>
													// <!DOCTYPE .. >
													//  <Html>
													//      <Head>
														// <Title>
														// "DataBase Group"		
													// <Body>
													//		<H2>                    tStack: BODY, H2
													//		 "This web ..."     tStack: BODY, H2
													//		</H2>					tStack: BODY
													//      </Body
													//      </Html<<<<<<<<<<<<<<<<<<
													// EOF

			refString = "<?xml version=\"1.0\"?>" + 
				"<!DOCTYPE srcTag [" + 
                "<!ELEMENT srcTag (tagName, srcAttr*, rightBracket, text*, srcTag*, endTag)>" + 
                "<!ELEMENT tagName EMPTY>" +
                "<!ELEMENT srcAttr EMPTY>" +
                "<!ELEMENT rightBracket EMPTY>" +
                "<!ELEMENT text EMPTY>" +
                "<!ELEMENT endTag EMPTY>" +
                "<!ATTLIST srcTag tagName CDATA #REQUIRED id ID #REQUIRED>" +
                "<!ATTLIST tagName begin CDATA #REQUIRED end CDATA #REQUIRED>" +
                "<!ATTLIST srcAttr attrName CDATA #REQUIRED begin CDATA #REQUIRED end CDATA #REQUIRED>" +
                "<!ATTLIST rightBracket begin CDATA #REQUIRED end CDATA #REQUIRED>" +
                "<!ATTLIST text begin CDATA #REQUIRED end CDATA #REQUIRED>" +
                "<!ATTLIST endTag begin CDATA #REQUIRED end CDATA #REQUIRED>" +
                "]>";

			Symbol stackTop;
			Symbol cur;
			
			do{
				stackTop = (Symbol)gStack.Peek();
				cur = (Symbol)gString[gSymbol];

				if(stackTop.IsTerminal())
				{
					if(stackTop.Type == cur.Type)
					{
						gStack.Pop();
						gSymbol++;
					}
					else
					{
						// Once only eof is left on the stack, any remaining tokens are ignored;
						// any other mismatched terminal makes Error20 skip the current token.
						if(stackTop.Type == sym.eof)
							return;
						else
						{
							Error20();
						}
					}
				}
				else
				{
					// The case number is the sum of the nonterminal's and the token's enum values,
					// and each case below names the production it applies.
					int prod = (int)stackTop.Type + (int)cur.Type;

					switch(prod)
					{
						case 101:
							// Html -> LeftTag HtmlList RightTag
							SReplace(1, 1);
							break;

						case 102:
							// HtmlList -> Element HtmlList
							SReplace(2, 1);
							break;

						case 103:
							// Element -> Html
							SReplace(3, 2);
							break;
					
						case 104:
							// LeftTag -> lTag AttrList endTag
							SReplace(4, 1);

							// numbering idNumber
							int id = idNumber++;
							// Each opening tag gets the next id, starting at 0, in both outputs,
							// so an element in xmlString can be matched to its srcTag record
							// through refId.
							ProdOut("<" + cur.Value + " refId=\"" + id + "\"");
							RefOut("\n<srcTag tagName=\"" + cur.Value + "\" id=\"" + id + "\">");
							RefOut("\n\t<tagName begin=\"" + cur.Begin + "\" end=\"" + cur.End + "\"/>");

							// tStack push ("tag")
							tStack.Push(cur.Value);
							break;

						case 202:
							// HtmlList ->
							SReplace(2, 2);
							break;
					
						case 206:
							// RightTag -> rTag endTag

							this.top = (string)tStack.Peek();
							if( cur.Value == this.top)
							{
								tStack.Pop();
								SReplace(6, 1);

								ProdOut("</" + cur.Value + ">");


								// write end of tag
								RefOut("\n\t<endTag begin=\"" + cur.Begin
									+ "\" end=\"" + cur.End + "\"/>");
								RefOut("\n</srcTag>");
							}
							else if(IsInStack(cur.Value))
							{
								// A closing tag for an outer element first closes the entry just
								// above it. With tStack B, C, A from the top and </A> as input, a
								// </C> is inserted, which in turn leads to a </B>, and the tokens
								// then close B, C and A in order. gSymbol ends on the inserted
								// rTag.
								string above = AboveInStack(cur.Value);
								gString.Insert(gSymbol, new Symbol(sym.rTag, above));
								gSymbol ++;
								gString.Insert(gSymbol, new Symbol(sym.endTag, ""));
								gSymbol --;
							}
							else
							{
								if(tStack.Count != 0)
								{
									// A closing tag whose name is not open is dropped together
									// with the token after it, which is taken to be its '>'.
									gSymbol ++;		
									gSymbol ++;
								}
								else
									Error("(6)RightTag/(2)rTag & tStack is empty");
							}
							break;

						case 305:
							// AttrList -> attr AttrList
							SReplace(5, 1);
							ProdOut(" " + cur.Value);
							
							// Every attr token the lexer builds contains '=', so the name is the
							// text before it.
							string attName = cur.Value.Substring(0, cur.Value.IndexOf('=')).Trim();
							RefOut("\n\t<srcAttr attrName=\"" + attName + "\" begin=\"" +
								cur.Begin + "\" end=\"" + cur.End + "\"/>");

							break;

						case 405:
							// AttrList ->

							SReplace(5, 2);
							// An AttrList met by endTag ends the attribute list and closes the
							// opening tag in the XML output.
							ProdOut(">");

							// write end of tag
							RefOut("\n\t<rightBracket begin=\"" + cur.Begin + "\" end=\"" + cur.End
								+ "\"/>");
							
							break;

						case 502:
							// HtmlList -> Element HtmlList
							SReplace(2, 1);
							break;

						case 503:			// Element -> text
							// The position record is written before the text terminal is pushed;
							// the text token itself is matched and consumed on the next iteration.
							RefOut("\n\t<text begin=\"" + cur.Begin + "\" end=\"" + cur.End + "\"/>");

							SReplace(3, 1);
							ProdOut(cur.Value);

							break;		

						case 602:
							Error1();
							break;
					
						default:
							// Any other pairing skips the current token and leaves the same
							// nonterminal on top.
							gSymbol ++;
                            break;
					}
				}
			} while( stackTop.Type != sym.eof || cur.Type != sym.eof );
		}

		protected void SReplace(int prod, int subProd)
		{
			// Pops the nonterminal and pushes the chosen alternative right to left, skipping nul
			// padding, so that its first element ends up on top. For Html -> LeftTag HtmlList
			// RightTag, RightTag is pushed first and LeftTag last, and an Epsilon alternative
			// pushes nothing.
			gStack.Pop();

			if(gProd[prod, subProd, 0].Type == sym.Epsilon) return;


			for(int i = gProdLength-1; i >= 0; i --)
			{
				Symbol prodSym = gProd[prod, subProd, i];

				if(prodSym.Type != sym.nul) gStack.Push(prodSym);
			}
		}

		protected void ProdOut(string xmlStr)
		{
			xmlString += xmlStr;
		}

		protected void RefOut(string refStr)
		{
			refString += refStr;
		}

		public string XmlOut()
		{
			// Returns null if nothing has been emitted, since xmlString has no initial value.
			return xmlString;
		}

		/// <summary>
		/// Returns the DTD header followed by the srcTag, srcAttr, rightBracket, text and endTag
		/// records written during Parse.
		/// </summary>
		public string RefOut(){ return refString;}

		
		protected void Error1()
		{
			Console.WriteLine("Parser error : ERROR1 defined in LL(1) table.");
			// With no open tag nothing can be closed, so an exception is thrown. Otherwise the
			// innermost open tag gets an rTag and an empty endTag inserted before the current
			// token, and gSymbol is left on the inserted rTag.
			if(tStack.Count == 0)
				Error("Unfixed HTML syntax error");

			top = (string)tStack.Peek();
			gString.Insert(gSymbol, new Symbol(sym.rTag, top));
			gSymbol ++;
			gString.Insert(gSymbol, new Symbol(sym.endTag, ""));
			gSymbol --;

		}
		
		protected void Error20()
		{
			// Skips the token that did not match the terminal on top of the stack.
			gSymbol ++;
		}
		protected void Error(string err)
		{
			throw new ErrorParserException(err);
		}


		protected bool IsInStack(string s)
		{
			IEnumerator en = tStack.GetEnumerator();
			while(en.MoveNext())
			{
				if(((string)en.Current) == s)
					return true;
			}

			return false;
		}

		protected string AboveInStack(string s)
		{
			string ret = "";
			// Stack enumeration runs from the top down, so the result is the entry directly above
			// s. If s is the top the result is an empty string, and if s is absent it is the
			// bottom entry.
			IEnumerator en = tStack.GetEnumerator();
			while(en.MoveNext())
			{
				string cur = ((string)en.Current);

				if(cur == s) return ret;
				
				ret = cur;
			}

			return ret;
		}

		protected void sPrint()
		{
			Console.WriteLine("==== gStack : ");
			IEnumerator en = gStack.GetEnumerator();
			while(en.MoveNext())
			{
				Console.WriteLine(((Symbol)en.Current).ToString());
			}
			Console.WriteLine();
		}

		protected void tPrint()
		{
			Console.WriteLine("==== ==== tStack : ");
			IEnumerator en = tStack.GetEnumerator();
			while(en.MoveNext())
			{
				Console.WriteLine((string)en.Current);
			}
			Console.WriteLine();
		}
	
		protected void lPrint()
		{
			Console.WriteLine("==== gString : ");
			for(int i=0; i<gString.Count; i++)
			{
				Symbol s = (Symbol)gString[i];

				Console.WriteLine(s);
			}
		}

		public SrcParser()
		{
			// mach parser variables
			tStack = new Stack();
			idNumber = 0;

			gSymbol = 0;
			gStack = new Stack();
			// The table lists six productions in rows 1 to 6: Html, HtmlList, Element, LeftTag,
			// AttrList and RightTag. gProdLength of 3 is the longest right side.
			gProdLength = 3;
			Symbol[,,] prod = new Symbol 
				[7, 3, 3] {
				{{new Symbol(sym.nul), new Symbol(sym.nul), new Symbol(sym.nul)}, 
				{new Symbol(sym.nul), new Symbol(sym.nul), new Symbol(sym.nul)}, 
				{new Symbol(sym.nul), new Symbol(sym.nul), new Symbol(sym.nul)}}, 
				{{new Symbol(sym.nul), new Symbol(sym.nul), new Symbol(sym.nul)}, 
				{new Symbol(sym.LeftTag), new Symbol(sym.HtmlList), new Symbol(sym.RightTag)}, 
				{new Symbol(sym.nul), new Symbol(sym.nul), new Symbol(sym.nul)}}, 
				{{new Symbol(sym.nul), new Symbol(sym.nul), new Symbol(sym.nul)}, 
				{new Symbol(sym.Element), new Symbol(sym.HtmlList), new Symbol(sym.nul)}, 
				{new Symbol(sym.Epsilon), new Symbol(sym.nul), new Symbol(sym.nul)}}, 
				{{new Symbol(sym.nul), new Symbol(sym.nul), new Symbol(sym.nul)}, 
				{new Symbol(sym.text), new Symbol(sym.nul), new Symbol(sym.nul)}, 
				{new Symbol(sym.Html), new Symbol(sym.nul), new Symbol(sym.nul)}}, 
				{{new Symbol(sym.nul), new Symbol(sym.nul), new Symbol(sym.nul)}, 
				{new Symbol(sym.lTag), new Symbol(sym.AttrList), new Symbol(sym.endTag)}, 
				{new Symbol(sym.nul), new Symbol(sym.nul), new Symbol(sym.nul)}}, 
				{{new Symbol(sym.nul), new Symbol(sym.nul), new Symbol(sym.nul)}, 
				{new Symbol(sym.attr), new Symbol(sym.AttrList), new Symbol(sym.nul)}, 
				{new Symbol(sym.Epsilon), new Symbol(sym.nul), new Symbol(sym.nul)}}, 
				{{new Symbol(sym.nul), new Symbol(sym.nul), new Symbol(sym.nul)}, 
				{new Symbol(sym.rTag), new Symbol(sym.endTag), new Symbol(sym.nul)}, 
				{new Symbol(sym.nul), new Symbol(sym.nul), new Symbol(sym.nul)}}};
			this.gProd = prod;
		}
	}
}
