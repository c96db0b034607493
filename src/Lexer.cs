using System;
using System.Collections;

//**************************************
//Класс Lexer - основной класс
//**************************************

namespace VeldaRen.htmlParser
{

	/// <summary>
	/// Hand-written DFA lexer. The state field selects the current automaton, and Fail() moves to
	/// the next candidate automaton in a fixed order: 10, 20, 30, 40, 50, 60, 70.
	/// </summary>
	public class Lexer
	{
		
		//входная строка с текстом на Html
		private string htmlString;
		
		//Переменные для подсчета состояний (в DFA)
		//state - состояние Lexer-а
		private int state;
	
		//start - состояние DFA
        private int start;
		
		//forward - указатель на текущий разбираемый символ
		//lexemeBeginning - указатель на начало последней разобранной лексемы
		//volumeBeginning - указатель на текущую лексему
		private int forward, lexemeBeginning, volumeBeginning;
		
		//Для вывода сообщений об ошибках
		private int currentLine, currentPosition, currentLineForward;
		
		//создали список лексем
		private ArrayList tokenList = new ArrayList();
		
		//создали список атрибутов для учета повторений
		private ArrayList attrList = new ArrayList();
		
		//Индикатор входа в тег
		private bool tagInside = false;
		

		//Конструктор
		public Lexer()
		{
			forward=0;
			lexemeBeginning=0;
			volumeBeginning=0;
			currentLine=0;
			currentPosition=0;
			currentLineForward=0;
		}

		
		//Функция создания списка токенов
		public ArrayList TokenList(string htmlString)
		{
			this.htmlString = htmlString;
			// Each call reads its own string from the start into a new list.
			forward=lexemeBeginning=volumeBeginning=state=0;
			tagInside=false;
			tokenList=new ArrayList();
			
			Symbol token;
			do
			{
				token = NextToken();
				if (token.Type != sym.dummy) tokenList.Add(token);
				
			}while(token.Type != sym.eof);
			
			return tokenList;
		}


		//Функция разбора очередной лексемы
		protected Symbol NextToken()
		{
			char ch;
			Symbol nameSym=new Symbol(sym.attr, ""), valueSym=new Symbol(sym.attr, ""), eofSym;

			while(true)
			{
				switch(state)
				{
					case 0 :
					{
						try
						{
							ch=NextChar();
						}
						catch (EOFLexerException)
						{
							currentPosition=forward-currentLineForward;
							eofSym=new Symbol(sym.eof, "");
							return eofSym;
						}

						start=0;
						if ( Char.IsWhiteSpace(ch) == true )
						{
							state=0;
							lexemeBeginning++;
							break;
						}
                        // Marks where the candidate lexeme starts; every later Fail rewinds
                        // forward to lexemeBeginning, not to volumeBeginning.
                        volumeBeginning=forward-1;
						state=Fail();
						break;
					}

					//открывающий тег start=0
					case 10 :
					{
						try
						{
							ch=NextChar();
						}
						catch (EOFLexerException)
						{
							currentPosition=forward-currentLineForward;
							eofSym=new Symbol(sym.eof, "");
							return eofSym;
						}
						
						if(ch == '<')
						{
							tagInside=true;
							state=11;
							
						}
						else
						{
							state=Fail();
						}
						break;
					}

					case 11 :
					{
						try
						{
							ch=NextChar();
						}
						catch (EOFLexerException)
						{
							currentPosition=forward-currentLineForward;
							eofSym=new Symbol(sym.eof, "");
							return eofSym;
						}

						if(Char.IsWhiteSpace(ch) == true)
						{
							state=11;
							break;
						}
						
						if(Char.IsLetter(ch) || ch == '_')
						{
							state=12;
							volumeBeginning=forward-1;
							break;
						}
						state=Fail();
						break;
					}
					
					case 12 :
					{
						try
						{
							ch=NextChar();
						}
						catch (EOFLexerException)
						{
							currentPosition=forward-currentLineForward;
							eofSym=new Symbol(sym.eof, "");
							return eofSym;
						}
						if(Char.IsLetterOrDigit(ch) || ch=='_' || ch=='-')
						{
							state=12;
							break;
						}
						if(Char.IsWhiteSpace(ch) || ch=='>')
						{
							Retract();
							
							// создали новый список атрибутов
							attrList.Clear();
							
							// The name is retracted so the whitespace or '>' stays in the input,
							// and the attribute or end-tag automata then read it.
							return GetToken(sym.lTag);
						}
						state=Fail();
						break;
					}

					//закрывающий тег start=10
						//Правила
						//<
						//Начало тэга
					case 20 :
					{
						try
						{
							ch=NextChar();
						}
						catch (EOFLexerException)
						{
							currentPosition=forward-currentLineForward;
							eofSym=new Symbol(sym.eof, "");
							return eofSym;
						}

						if(ch=='<')
						{
							tagInside=true;
							state=21;
							break;
						}
						state=Fail();
						break;
					}

					//Правила:
					///
					//Символ "прямая косая черта", отличающий закрывающие тэги
					case 21 :
					{
						try
						{
							ch=NextChar();
						}
						catch (EOFLexerException)
						{
							currentPosition=forward-currentLineForward;
							eofSym=new Symbol(sym.eof, "");
							return eofSym;
						}
						
						if(ch=='/')
						{
							state=22;
						}
						else 
							state=Fail();
						break;
					}
					
					//Правило: [a-z_]
					case 22 :
					{
						try
						{
							ch=NextChar();
						}
						catch (EOFLexerException)
						{
							currentPosition=forward-currentLineForward;
							eofSym=new Symbol(sym.eof, "");
							return eofSym;
						}

						//пробельные символы пропускаются
						if(Char.IsWhiteSpace(ch) == true)
						{
							state=22;
							break;
						}

						if(Char.IsLetter(ch) || ch == '_')
						{
							//запоминаем на какой букве начался токен закрывающего тэга
							state=23;
							volumeBeginning=forward-1;
						}
						else 
							state=Fail();
						break;
					}
					
					//Правила:
					//[\w\d] - совокупность прописных и строчных букв а также цифр от 0 до 9 включительно
					//\s - пробельный символ (пробелы, знаки табуляции, перевода каретки и т.д)
					//> - закрывающий угловые скобки
					case 23 :
					{
						try
						{
							ch=NextChar();
						}
						catch (EOFLexerException)
						{
							currentPosition=forward-currentLineForward;
							eofSym=new Symbol(sym.eof, "");
							return eofSym;
						}

						if(Char.IsLetterOrDigit(ch) || ch=='_' || ch=='-')
						{
							//токен закрывающего тэга достигнут, продолжаем поиск
							state=23;
							break;
						}
						if(Char.IsWhiteSpace(ch) || ch=='>')
						{
							Retract();
							return GetToken(sym.rTag);
						}
						state=Fail();
						break;
					}
					
					//конец тэга start=20
						//Правила
						//>
						//Конец тэга
					case 30 :
					{
						try
						{
							ch=NextChar();
						}
						catch (EOFLexerException)
						{
							currentPosition=forward-currentLineForward;
							eofSym=new Symbol(sym.eof, "");
							return eofSym;
						}
						
						if(ch=='>')
						{
							tagInside=false;
							volumeBeginning=forward-1;
							attrList.Clear();
							return GetToken(sym.endTag);
						}
						state=Fail();
						break;
					}		

					//Текст start=0
					case 40 :
					{
						// Text is only accepted outside a tag; inside a tag, this falls through to
						// the attribute automaton.
						if (tagInside) 
							//нечего делать в теге
							state=Fail();
						else
						{
							try
							{
								ch=NextChar();
							
								if(ch=='<')
								{
									Retract();
									//выделен текст
									return GetToken(sym.text);
								}
								state=40;
							}
							catch (EOFLexerException)
							{
								// Text that runs to the end of the input is returned; the next call
								// gives eof.
								Retract();
								return GetToken(sym.text);
							}
						}
						break;
					}

					//атрибут start=10
						//Правила
						// [A-Za-z][A-Za-z0-9]* 
						// \s
						// =
						// [A-Za-z0-9&/]
						// >
						//Вывели: с состояния 51 через \s в состояние 53
						//или со 51 через [A-Za-z0-9«->]* в состояние 52
						//потом из 52 на выход по >, а из 53 по 'А'
					case 50:
					{
						try
						{
							ch=NextChar();
						}
						catch (EOFLexerException)
						{
							currentPosition=forward-currentLineForward;
							eofSym=new Symbol(sym.eof, "");
							return eofSym;
						}
                        // '!' falls through to the doctype automaton (60); it never forms an
                        // attribute.
                        if(ch=='!')
						{
							state=Fail();
						}
						else if(Char.IsLetterOrDigit(ch) || ch=='_' || ch=='-')
						{
							state=50;
						}
						else if(Char.IsWhiteSpace(ch) || ch=='=' )
						{
							// The '=' or whitespace is pushed back so that state 51 can consume
							// it.
							Retract();
							state=51;
						}
						else if (ch=='>')
						{
							state=52;
						}
						else
                        state=Fail();
						break;
					}

					//Здесь может стоять либо \s либо символ из {A-Za-z0-9&/<>}
					case 51 :
					{
						try
						{
							ch=NextChar();
						}
						catch (EOFLexerException)
						{
							currentPosition=forward-currentLineForward;
							eofSym=new Symbol(sym.eof, "");
							return eofSym;
						}

						if(Char.IsWhiteSpace(ch) == true)
						{
							state=51;
							break;
						}
						if(ch == '=')
						{
							state=53;
							break;
						}
						if(Char.IsLetterOrDigit(ch) || ch == '_' || ch=='-' || ch=='>')
						{
							Retract();
							state=52;
						}
						else state=Fail();
						break;
					}
					
					case 52 :
					{
						Retract();
						// A bare attribute without a value is emitted as name='name', so the
						// output stays well-formed XML; for example, "checked" becomes
						// checked='checked'.
						nameSym=GetToken(sym.attr);
						string s = nameSym.Value.Trim();
						if(!IsInArray(attrList, s))
						{
							attrList.Add(s);
							// Returned as an attr token, but state 52 was not reset by the name
							// token; GetToken sets state to 0.
							valueSym=new Symbol(sym.attr, s + "='" + s + "'");
							return valueSym;
						}
						state=0;
						//убираем атрибут из атрибутов тэга
						return new Symbol(sym.dummy, "");
					}
					
					case 53 :
					{
						// The token text runs up to and including '=', which is why the later
						// Substring drops the last character from the name.
						nameSym=GetToken(sym.attr);
						// The value start is set after the '=', so any leading whitespace or quote
						// is included and trimmed or kept later.
						volumeBeginning=forward;
						state=55;
						break;
					}

					case 55:
					{
						try
						{
							ch=NextChar();
						}
						catch (EOFLexerException)
						{
							currentPosition=forward-currentLineForward;
							eofSym=new Symbol(sym.eof, "");
							return eofSym;
						}

						if(ch=='"')
						{
							state=57;
							break;
						}
						if(ch=='\'')
						{
							state=58;
							break;
						}
						if(Char.IsWhiteSpace(ch) == true)
						{
							state=55;
							break;
						}
						state=56;
						break;
					}
					case 56:
					{
						try
						{
							ch=NextChar();
						}
						catch (EOFLexerException)
						{
							currentPosition=forward-currentLineForward;
							eofSym=new Symbol(sym.eof, "");
							return eofSym;
						}

						if(Char.IsWhiteSpace(ch) || ch=='>')
						{
							Retract();
							valueSym=GetToken(sym.attr);
							string s1 = nameSym.Value.Substring(0, nameSym.Value.Length-1).Trim();
							string s2 = valueSym.Value.Trim();
							if(!IsInArray(attrList, s1))
							{
								attrList.Add(s1);
								// An unquoted value is wrapped in single quotes; '<' becomes '$'
								// so the value cannot open markup in the output.
								valueSym=new Symbol(sym.attr, s1.Trim() + "='" + s2.Replace('<', '$')+"'");
								
								return valueSym;
							}
							state=0;
							//убираем атрибут из атрибутов тэга
							return new Symbol(sym.dummy, "");
						}
						state=56;
						break;
					}		
					
					case 57:
					{
						try
						{
							ch=NextChar();
						}
						catch (EOFLexerException)
						{
							currentPosition=forward-currentLineForward;
							eofSym=new Symbol(sym.eof, "");
							return eofSym;
						}

						if(ch=='"')
						{
							valueSym=GetToken(sym.attr);
							string s1 = nameSym.Value.Substring(0, nameSym.Value.Length-1).Trim();
							string s2 = valueSym.Value.Trim();
							if(!IsInArray(attrList, s1))
							{
								attrList.Add(s1);
								// A quoted value keeps its own quote characters because the token
								// span starts at the opening quote.
								valueSym=new Symbol(sym.attr, s1.Trim() + "=" + s2.Replace('<', '$'));
								
								return valueSym;
							}
							state=0;
							//убираем атрибут из атрибутов тэга
							return new Symbol(sym.dummy, "");
						}
						state=57;
						break;
					}

					case 58:
					{
						try
						{
							ch=NextChar();
						}
						catch (EOFLexerException)
						{
							currentPosition=forward-currentLineForward;
							eofSym=new Symbol(sym.eof, "");
							return eofSym;
						}

						if(ch=='\'')
						{
							valueSym=GetToken(sym.attr);
							string s1 = nameSym.Value.Substring(0, nameSym.Value.Length-1).Trim();
							string s2 = valueSym.Value.Trim();
							if(!IsInArray(attrList, s1))
							{
								attrList.Add(s1);
								valueSym=new Symbol(sym.attr, s1.Trim() + "=" + s2.Replace('<', '$'));
								
								return valueSym;
							}
							state=0;
							//убираем атрибут из атрибутов тэга
							return new Symbol(sym.dummy, "");
						}
						state=58;
						break;
					}	

					//doctype#
					case 60:
					{
						try
						{
							ch=NextChar();
						}
						catch (EOFLexerException)
						{
							currentPosition=forward-currentLineForward;
							eofSym=new Symbol(sym.eof, "");
							return eofSym;
						}

						// "<!-" means a comment, so this is not a doctype; control moves on to the
						// comment automaton. The '<' and '!' before it are read over.
						if(ch=='<' || ch=='!')
						{
							state=60;
							break;
						}
						if(ch=='-')
						{
							//переходим в состояние обычного тэга
							Retract();
							state=Fail();
							break;
						}
						else 
							state=61;
						break;
					}
					
					case 61:
					{
						try
						{
							ch=NextChar();
						}
						catch (EOFLexerException)
						{
							currentPosition=forward-currentLineForward;
							eofSym=new Symbol(sym.eof, "");
							return eofSym;
						}
						 
						if(ch=='>')
						{
							// The '>' is left in the input so the end-tag automaton (30) emits
							// endTag after the docType token.
							Retract();
							return GetToken(sym.docType);
						}
						state=61;
						break;
					}

					//Комментарий
					case 70:
					{
						try
						{
							ch=NextChar();
						}
						catch (EOFLexerException)
						{
							currentPosition=forward-currentLineForward;
							eofSym=new Symbol(sym.eof, "");
							return eofSym;
						}
						
						if(ch=='-')
						{
							state=71;
							break;
						}
						break;						
					}
					case 71:
					{
						try
						{
							ch=NextChar();
						}
						catch (EOFLexerException)
						{
							currentPosition=forward-currentLineForward;
							eofSym=new Symbol(sym.eof, "");
							return eofSym;
						}
						
						if(ch=='-')
						{
							state=72;
							break;
						}
						state=71;
						break;
					}
					case 72:
					{
						try
						{
							ch=NextChar();
						}
						catch (EOFLexerException)
						{
							currentPosition=forward-currentLineForward;
							eofSym=new Symbol(sym.eof, "");
							return eofSym;
						}
						if(ch=='-')
						{
							try
							{
								ch=NextChar();
							}
							catch (EOFLexerException)
							{
								currentPosition=forward-currentLineForward;
								eofSym=new Symbol(sym.eof, "");
								return eofSym;
							}
				
							if(ch=='>')
							{
								tagInside=false;
								return GetToken(sym.comment);
							}
							state=71;
							break;							
						}
						state=71;
						break;
					}
				}
			}

		}

		//Ф-я перехода состояния
		protected int Fail()
		{
			// Rewinds to the start of the current lexeme so the next automaton rescans the same
			// characters.
			forward=lexemeBeginning;
			
			switch(start)
			{
				case 0 : start=10; break;
				case 10 : start=20; break;
				case 20 : start=30; break;
				case 30 : start=40; break;
				case 40 : start=50; break;
				case 50 : start=60; break;	
				case 60 : start=70; break;	
				// Automaton 70 is the last one; input that no automaton accepts raises
				// ErrorLexerException.
				case 70 : Error("fail/invalid token"); break;
				default : Error("fail/invalid start"); break;
			}
			
			return start;
		}


		//Ф-я формирования токена заданного типа
		protected Symbol GetToken(sym tokenType)
		{
			state=0;
			// The token text spans volumeBeginning up to forward; lexemeBeginning then moves past
			// it, so a later Fail cannot rewind into it.
			Symbol a=new Symbol(tokenType, htmlString.Substring(volumeBeginning, forward-volumeBeginning));
			lexemeBeginning=forward;
			return a;
		}

		//Ф-я чтения следующего символа входной строки htmlString с заданной позиции forward
		protected char NextChar()
		{
			char a;
			try
			{
				// Running past the end of the string is turned into EOFLexerException, which each
				// state turns into the eof token.
				a=htmlString[forward++];
				
				if(a=='\n')
				{
					this.currentLine=currentLine+1;
					this.currentLineForward=forward;
				}
			}
			catch (IndexOutOfRangeException) 
			{
				//конец входной строки
				throw new EOFLexerException();
			}
			return a;
		}
		
		//Ф-я возврата на 1 символ
		protected void Retract()
		{
			forward--;
		}
		

		//Ф-я определения наличия атрибута в таблице атрибутов
		//passages throug ArrayList, to search  
		protected bool IsInArray(ArrayList a, string s)
		{
			IEnumerator en = a.GetEnumerator();
			while (en.MoveNext())
			{
				if ((string)en.Current == s) 
					return true;
			}
			return false;
		}

		
		//Обработка ошибки
		protected void Error(string err) {
			throw new ErrorLexerException(err);
		}

	}
}
