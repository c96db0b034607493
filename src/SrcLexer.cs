/*
 * Splits an HTML string into Symbol tokens with a hand-coded state machine, and TokenList calls
 * NextToken until an eof token, dropping dummy tokens. Each lexeme is tried by a chain of
 * scanners, each a group of states named by its start number: script (80), opening tag (10),
 * closing tag (20), '>' (30), text (40), attribute (50), doctype (60) and comment (70). When one
 * scanner fails, Fail rewinds forward to lexemeBeginning and picks the next. GetToken cuts the
 * token text from volumeBeginning to forward and resets state to 0. The tagInside and attrList
 * fields carry context between tokens: whether text is allowed, and which attribute names the
 * current tag has used.
 */
using System;
using System.Collections;

namespace VeldaRen.htmlParser
{
	public class SrcLexer 
	{
		//
		// input variables
		//
		private string htmlString;
		
		//
		// work variables
		//
		private int state;
		/// <summary>
		/// Start state of the scanner now being tried; Fail uses it to choose the next scanner.
		/// </summary>
		private int start;
		/// <summary>
		/// Index of the next character to read; NextChar advances it and Retract steps it back.
		/// </summary>
		private int forward;
		/// <summary>
		/// Offset where the current lexeme begins; Fail rewinds forward to it, and GetToken moves
		/// it past each token.
		/// </summary>
		private int lexemeBeginning;
		/// <summary>
		/// Start offset of the text GetToken will cut out, which can lie past lexemeBeginning, as
		/// when it is set on a tag name after the '&lt;'.
		/// </summary>
		private int volumeBeginning;

		//
		// result variables
		//
		private int currentLine;
		/// <summary>
		/// NextChar updates currentLine and currentLineForward on every newline it reads;
		/// currentPosition is set only when eof is returned.
		/// </summary>
		private	int currentPosition;
		private int currentLineForward;

		private ArrayList tokenList = new ArrayList();
		/// <summary>
		/// Attribute names already seen in the current tag; cleared at each opening tag name and at
		/// each '&gt;'.
		/// </summary>
		private ArrayList attrList = new ArrayList();

		/// <summary>
		/// True between a tag's '&lt;' and its '&gt;'; the text scanner refuses to run while it is
		/// set.
		/// </summary>
		private bool tagInside = false;

		public SrcLexer(){
			forward = 0;
			lexemeBeginning = 0;
			volumeBeginning = 0;
			
			currentLine = 0;
			currentPosition = 0;
			currentLineForward = 0;
		}

		public ArrayList TokenList(string htmlString)
		{	
			this.htmlString = htmlString;
			// Each call reads its own string from the start into a new list.
			forward = lexemeBeginning = volumeBeginning = state = 0;
			tagInside = false;
			tokenList = new ArrayList();
			Symbol nextToken;

			do{
				nextToken = NextToken();
				
				// Dummy tokens stand for duplicate attributes and are not kept, while the eof
				// token is kept as the list's last element.
				if( nextToken.Type != sym.dummy )
					tokenList.Add(nextToken);

			} while (nextToken.Type != sym.eof);

			return tokenList;
		}	

		protected Symbol NextToken()
		{
			char c;
			Symbol attribute = new Symbol(sym.attr, "");
			Symbol value = new Symbol(sym.attr, "");
			
			string key, newKey, unquotedValue, doubleQuotedValue, singleQuotedValue;
			Symbol retSymbol;


			try
			{
				while(true)	                            // Loop forever
				{
					switch( state )	
					{
						case 0 :  c = NextChar();		// handle the spaces
							// Whitespace between tokens is consumed by moving lexemeBeginning
							// along with forward, so it never becomes part of a token. Resetting
							// start makes each lexeme try the scanners from the first.
							start = 0;
							if( char.IsWhiteSpace(c))
							{
								state = 0;
								lexemeBeginning ++;
							}
							else
							{
								// Records where the token starts; Fail() then moves to the next
								// scanner group, beginning with the script scanner.
								volumeBeginning = forward - 1;
								state = Fail();
							}
							break;
						
						case 10: c = NextChar();		// handle the left tag
							if( c == '<')
							{
								// Set before the name is checked, so even when this scanner fails
								// on a '<', the text scanner at state 40 is skipped and never
								// returns an empty text token.
								tagInside = true;
								state = 11;
							}
							else 
								state = Fail();
							break;
					
						case 11: c = NextChar();        // '\n' <
							if( char.IsWhiteSpace(c))
								state = 11;
							else if(char.IsLetter(c) || c == '_')
							{
								state = 12;
								// The token text starts at the name, so the lTag value is the bare
								// name; for "<table x='y'>" it is "table".
								volumeBeginning = forward - 1;
							}
							else
								state = Fail();
							break;
					
						case 12: c = NextChar();		// '\n' <t
							if( char.IsLetterOrDigit(c) || c == '_' || c == '-')
								state = 12;
							else
							{
								if( char.IsWhiteSpace(c) || c== '>')
								{
									// The whitespace or '>' is pushed back so that the attribute
									// or '>' scanner reads it next.
									Retract();
									attrList.Clear();
									
									retSymbol = GetToken(sym.lTag);
									return	retSymbol;					// '\n' <table > OR
																		// '\n' <table x='y' >
								}
								state = Fail();
							}
							break;
						
						case 20: c = NextChar();		// handle the right tag
							if( c == '<')
							{
								tagInside = true;
								state = 21;
							}
							else 
								state = Fail();
							break;
					
						case 21: c = NextChar();        // '\n' <
							if( c == '/')
								state = 22;
							else
								state = Fail();
							break;

						case 22: c = NextChar();		// '\n' <
							if( char.IsWhiteSpace(c))
								state = 22;
							else if(char.IsLetter(c) || c == '_')
							{
								state = 23;
								// As with opening tags, the rTag value is just the name, without
								// "</".
								volumeBeginning = forward - 1;
							}
							else
								state = Fail();
							break;
					
						case 23: c = NextChar();		// '\n' <t
							if( char.IsLetterOrDigit(c) || c == '_' || c == '-')
								state = 23;
							else
							{
								if( char.IsWhiteSpace(c) || c== '>')
								{
									Retract();
									retSymbol = GetToken(sym.rTag);
									return	retSymbol;					// '\n' </table > 
								}
								state = Fail();
							}
							break;
						
						case 30: c = NextChar();		// handle the end of tag
							if( c == '>')
							{
								tagInside = false;
								// The endTag token is the single character '>'.
								volumeBeginning = forward - 1;
								attrList.Clear();
								retSymbol = GetToken(sym.endTag);

								return	retSymbol;
							}
								
							state = Fail();
							break;

						case 40: if( tagInside == true)
								 {
									 state = Fail();
									 break;
								 }
						
							// Text is read up to but not including the next '<'. It starts at the
							// first non-whitespace character found in state 0, so leading
							// whitespace is dropped but inner and trailing whitespace is kept.
							c = NextChar();				// handle the text
							if( c == '<')
							{
								Retract();
								retSymbol = GetToken(sym.text);
							
								return retSymbol;
							}

							state = 40;
							break;						
						//
						// attr="attrValue" or 
						// attr = "attrValue or
						// attr = attrValue or
						// anotherAttr 
						// >
						//
						case 50: c = NextChar();			// attr
							if(c == '!')
							{
								// dummy symbol
								state = Fail();
							}
							else if( char.IsLetterOrDigit(c) || c == '_' || c == '-')
								state = 50;
							else if(char.IsWhiteSpace(c) || c == '=')
							{
								// Whitespace or '=' is pushed back and looked at in state 51,
								// which tells a valueless attribute from one followed by '='.
								Retract();
								state = 51;
							}
							else if( c== '>')
								state = 52;
							else
								state = Fail();
							break;

						case 51: c = NextChar();
							if ( char.IsWhiteSpace(c))
								state = 51;
							else if( c== '=')  //attr =
								state = 53;
							else if( char.IsLetterOrDigit(c) || c == '_' || c == '-'|| c == '>')
							{
								Retract();
								state = 52;
							}
							else 
								state = Fail();
							break;
						
						// Arrives with forward one past the character that ended the name, and the
						// Retract leaves that character unread. For "checked >" the result is
						// checked='checked'. A name already in attrList yields a dummy token that
						// TokenList discards, so only the first of duplicate attributes is kept.
						case 52://attr" OR
								//attr>
								//anotherAttr   
								Retract();
								attribute = GetToken(sym.attr);         
								key = attribute.Value.Trim();    

								if(IsInArray(attrList, key) == false)
								{
									attrList.Add(key);          
									retSymbol = new Symbol(sym.attr, key + "='" + key + "'",
										volumeBeginning, forward - 1);
									
									return retSymbol;
								}
								else
									return  new Symbol(sym.dummy, "");

						// This token spans from the name through the '=', which is why the key is
						// later taken with the last character cut off; the value text then starts
						// right after the '='.
						case 53: attribute = GetToken(sym.attr);
							volumeBeginning = forward;
							state = 55;
							break;

						// Whitespace after '=' becomes part of the value text and is trimmed
						// later; the first other character chooses a double-quoted, single-quoted
						// or unquoted value.
						case 55: c = NextChar();
							if( c == '\"')
								state = 57;
							else if( c == '\'')
								state = 58;
							else if( char.IsWhiteSpace(c))
								state = 55;
							else
								state = 56;
							break;
					
						//
						//
						// attr = attrValue  OR  attr = attrValue >   OR attr = attrValue anotherAttr  
						//
						//
						case 56: c = NextChar();
							// An unquoted value ends before whitespace or '>' and is written
							// single-quoted with each '<' turned into '$', so "width = 100 >"
							// gives width='100'. The token's Begin is the value start, not the
							// name start.
							if( char.IsWhiteSpace(c) || c == '>') //  attr = attrValue >
							{
								Retract();
								value = GetToken(sym.attr);

								newKey = attribute.Value.Substring(0, attribute.Value.Length - 1).Trim();
								unquotedValue = value.Value.Trim();

								if(IsInArray(attrList, newKey) == false)
								{
									attrList.Add(newKey);
									retSymbol = new Symbol(sym.attr, newKey.Trim() + "='" + 
										unquotedValue.Replace('<', '$') + "'",
										volumeBeginning, forward - 1);
									
									return retSymbol;
								}
								else
									return  new Symbol(sym.dummy, "");
							}
							else								// attr = attrValue anotherAttr  
								state = 56;
							break;
						
						//
						//
						// attr = "attrValue" OR attr = "attrValue
						//
						//
						case 57: c = NextChar();
							// The value text includes both quotes, so it is written as it stands,
							// as in id="main". If no closing quote follows, scanning runs to the
							// end of input and eof is returned.
							if ( c== '\"')           // attr = "attrValue"
							{
								value = GetToken(sym.attr);

								// attr = "attrValue"
								newKey = attribute.Value.Substring(0, attribute.Value.Length - 1).Trim();
								doubleQuotedValue = value.Value.Trim();
								
								if(IsInArray(attrList, newKey) == false)
								{
									attrList.Add(newKey);
									retSymbol = new Symbol(sym.attr, newKey.Trim() + "=" + 
										doubleQuotedValue.Replace('<', '$'),
										volumeBeginning, forward - 1);
								
									return retSymbol;
								}
								else
									return new Symbol(sym.dummy, "");
							}

							state = 57;		// attr = "attrValue"   attr==' ' status
							break;      
						
						/*
						 *
						 * attr = 'attrValue' OR attr = 'attrValue
						 *
						 */
						case 58: c = NextChar();
							// Same as the double-quoted case, with the single quotes kept in the
							// output.
							if( c == '\'')           // attr = 'attrValue'
							{
								value = GetToken(sym.attr);

								// attr = 'attrValue'
								newKey = attribute.Value.Substring(0, attribute.Value.Length - 1).Trim();
								singleQuotedValue = value.Value.Trim();
								
								if(IsInArray(attrList, newKey) == false)
								{
									attrList.Add(newKey);
									retSymbol = new Symbol(sym.attr, newKey.Trim() + "=" + 
										singleQuotedValue.Replace('<', '$'),
										volumeBeginning, forward - 1);
									
									return retSymbol;
								}
								else
									return new Symbol(sym.dummy, "");								
							}
							state = 58;    // attr = 'attrValue'   attr==' ' status
							break;           

						/*
						 *
						 * handle the '<' '!' '-' 'docType > 
						 *
						 */
					
						case 60: c = NextChar();
							if(c != '<')
							{
								Retract();
								state = Fail();
							}
							else 
								state = 61;
							break;

						case 61: c = NextChar();
							if(c != '!')
							{
								Retract();
								state = Fail();
							}
							else 
								state = 62;
							break;

						case 62: c = NextChar();
							// A '-' after "<!" leaves the lexeme to the comment scanner, while any
							// other character starts a doctype that runs to the next '>'.
							if(c == '-')
							{
								Retract();
								state = Fail();
							}
							else 
								state = 63;
							break;

						case 63: c = NextChar();
							if(c == '>')
							{
								// volumeBeginning sits on the '<', so moving it one on makes the
								// docType value start at '!' and end with '>'.
								volumeBeginning ++;
								tagInside = false;
								retSymbol = GetToken(sym.docType);						
							
								return retSymbol;
							}	
							state = 63;		// <!DOCTYPE ....>		
							break;

						/*
						 *  start comment or
						 *  '<' '!' '-' '-' 'cm' '>'
						 * 
						 *  <!-- com -->
						 *
						 */
					
						case 70: c = NextChar();
							if(c != '<')
							{
								Retract();
								state = Fail();
							}
							else 
								state = 71;
							break;

						case 71: c = NextChar();
							if(c != '!')
							{
								Retract();
								state = Fail();
							}
							else 
								state = 72;
							break;

						case 72: c = NextChar();
							if(c != '-')
							{
								Retract();
								state = Fail();
							}
							else 
								state = 73;
							break;

						case 73: c = NextChar();
							if(c != '-')
							{
								Retract();
								state = Fail();
							}
							else 
								state = 74;
							break;

						case 74: c = NextChar();
							// States 74 to 76 look for "--"; once it is found, everything up to
							// the next '>' closes the comment, whose token runs from '<' through
							// '>'.
							if(c == '-')
								state = 75;
							else
								state = 74;
							break;

						case 75: c = NextChar();
							if(c == '-')
								state = 76;
							else
								state = 74;
							break;

						case 76: c = NextChar();
							if(c == '>')
							{
								tagInside = false;
								retSymbol = GetToken(sym.comment);

								return retSymbol;
							}	
							state = 76;		// <!-- comment -->		
							break;
				
						/*
						 * 
						 * <script ...> ... </script>
						 * 
						 */						
						case 80: c = NextChar();					// '<'
							// Only the exact lowercase "<script " with a trailing space is taken
							// here; "<script>" or other cases fail and go on to the opening tag
							// scanner.
							if (c != '<') { state = 81; break; }
							c = NextChar();						// 's'
							if (c != 's') { state = 81; break; }
							c = NextChar();						// 'c'
							if (c != 'c') { state = 81; break; }
							c = NextChar();						// 'r'
							if (c != 'r') { state = 81; break; }
							c = NextChar();						// 'i'
							if (c != 'i') { state = 81; break; }
							c = NextChar();						// 'p'
							if (c != 'p') { state = 81; break; }
							c = NextChar();						// 't'
							if (c != 't') { state = 81; break; }
							c = NextChar();						// ' '
							if (c != ' ') { state = 81; break; }
							// One more character after the space is consumed before the search for
							// the closing tag begins.
							c = NextChar();
							state = 82;
							break;
						
						case 81:	// error case
							Retract();
							state = Fail();
							break;
					
						case 82: c = NextChar();					// '<'
							// On the first character that does not match, the search restarts with
							// the character after it, still in state 82.
							if (c != '<') break;
							c = NextChar();						// '/'
							if (c != '/') break;
							c = NextChar();						// 's'
							if (c != 's') break;
							c = NextChar();						// 'c'
							if (c != 'c') break;
							c = NextChar();						// 'r'
							if (c != 'r') break;
							c = NextChar();						// 'i'
							if (c != 'i') break;
							c = NextChar();						// 'p'
							if (c != 'p') break;
							c = NextChar();						// 't'
							if (c != 't') break;
							c = NextChar();						// '>'
							if (c != '>') break;
							c = NextChar();
							// One character past "</script>" is read and put back; the script
							// token runs from "<script" through "</script>".
							Retract();
							retSymbol = GetToken(sym.script);
							return retSymbol;

					}
				}					
			}
			catch(EOFLexerException)
			{
				// Text that runs to the end of the input is returned; the next call gives eof.
				if(state == 40)
				{
					Retract();
					return GetToken(sym.text);
				}
				// currentPosition is forward's offset from the start of its current line.
				currentPosition = forward - 	currentLineForward;
				retSymbol = new Symbol(sym.eof, "",  volumeBeginning + 1, forward - 1);

				return retSymbol;               //End of file
			}			
		}

		protected int Fail()
		{
			// Every failure rewinds to the lexeme's start, so the next scanner reads the same
			// characters again.
			forward = lexemeBeginning;
			
			switch(start)
			{
				// The script scanner is tried first, since the left tag scanner would take
				// "<script" as a tag.
				case 0: start = 80;
					break;
				case 80: start = 10;
					break;
				case 10: start = 20;
					break;
				case 20: start = 30;
					break;
				case 30: start = 40;
					break;
				case 40: start = 50;
					break;
				case 50: start = 60;
					break;
				case 60: start = 70;
					break;
				case 70: 
					//                'T'         V '>'
					// case : <!DOCTYPE HTML PUBLIC "..........">
					// 
					forward ++;
					char c = NextChar();
					while( c != '>')
					{
						c = NextChar();
					}

					Retract();

					start = 0;
					lexemeBeginning = forward;
					
					break;

				default:
					Error("fail/invalid start position");
					break;
			}

			return start;
		}

		protected Symbol GetToken(sym tokenType)
		{
			// Cuts htmlString from volumeBeginning up to forward, exclusive, records Begin and End
			// as inclusive offsets, and moves lexemeBeginning past the token. Setting state 0
			// makes the next NextToken call start by skipping whitespace.
			state = 0;

			string tokenStr = htmlString.Substring(volumeBeginning
				, forward - volumeBeginning);
			
			lexemeBeginning = forward;

			Symbol retSym = new Symbol(tokenType, tokenStr, volumeBeginning, forward -1);
			return retSym;
		}

		protected char NextChar()
		{
			char retChar;

			try
			{
				// forward is incremented even when the read fails, so at the end of input it
				// stands one past the length; a Retract, as in the text case, steps it back onto
				// the length.
				retChar = htmlString[forward++];
			}
			catch(IndexOutOfRangeException)
			{
				throw new EOFLexerException();
			}

			if(retChar == '\n')
			{
				currentLine++;
				currentLineForward = forward;
			}

			return retChar;
		}

		protected void Retract()
		{
			forward --;
		}



		protected bool IsInArray(ArrayList a, String s)
		{
			// Linear search that compares the strings by value.
			IEnumerator en = a.GetEnumerator();
			while(en.MoveNext())
			{
				if(((string)en.Current) == s)
					return true;
			}

			return false;
		}

		protected void Error(String err)
		{
			throw new ErrorLexerException(err);
		}
	}
}
