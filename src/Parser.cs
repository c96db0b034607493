using System;
using System.Collections;

namespace VeldaRen.htmlParser
{
	
	/// <summary>
	/// Table-driven LL parser. gStack holds grammar symbols, tStack holds the names of open tags,
	/// and mismatches are repaired by inserting close tags into the token list.
	/// </summary>
	public class Parser
	{
		private string top;
		
		//Стек для отслеживания парности
		private Stack tStack;
		
		//xmlString для XML-строки
		private string xmlString;
		
		//gString для атрибутных строк
		private ArrayList gString;
		
		//gSymbol для атрибутного символа
		//Current symbol from ArrayList for rightWay
		private int gSymbol;
		
		//gStack для GRAMMAR-контроля а не всего файла
		//Stacking нов для GRAMMAR-контроля
		private Stack gStack;
		
		//gProdLength для массива gProd
		//gProd length cell. It's important Because size equal 3 cell.
		private int gProdLength;
		
		//массив: Кол-во нетерминалов, сами терминалы, кол-во цепочек
		//Массив продукций: X-цепочки (3 элемента)
		private Symbol[,,] gProd;


		//------------------------------------------
		//Конструктор Parser-a
		public Parser()
		{
			this.tStack = new Stack();
			this.gSymbol = 0;
			this.gStack = new Stack();
			this.gProdLength = 3;
			
			
			// The first index is the production, the second the alternative, and the third holds
			// up to three right-hand symbols. Row 0 and the sym.nul cells are placeholders that
			// SReplace skips.
			Symbol[,,] prod = new Symbol[7,3,3]
				{
					{
						{new Symbol(sym.nul), new Symbol(sym.nul), new Symbol(sym.nul)}, 
						{new Symbol(sym.nul), new Symbol(sym.nul), new Symbol(sym.nul)}, 
						{new Symbol(sym.nul), new Symbol(sym.nul), new Symbol(sym.nul)}
					},
					{
						{new Symbol(sym.nul), new Symbol(sym.nul), new Symbol(sym.nul)}, 
						{new Symbol(sym.LeftTag), new Symbol(sym.HtmlList), new Symbol(sym.RightTag)}, 
						{new Symbol(sym.nul), new Symbol(sym.nul), new Symbol(sym.nul)}
					}, 
					{
						{new Symbol(sym.nul), new Symbol(sym.nul), new Symbol(sym.nul)}, 
						{new Symbol(sym.Element), new Symbol(sym.HtmlList), new Symbol(sym.nul)}, 
						{new Symbol(sym.Epsilon), new Symbol(sym.nul), new Symbol(sym.nul)}
					},
					{
						{new Symbol(sym.nul), new Symbol(sym.nul), new Symbol(sym.nul)}, 
						{new Symbol(sym.text), new Symbol(sym.nul), new Symbol(sym.nul)}, 
						{new Symbol(sym.Html), new Symbol(sym.nul), new Symbol(sym.nul)}
					},
					{
						{new Symbol(sym.nul), new Symbol(sym.nul), new Symbol(sym.nul)}, 
						{new Symbol(sym.lTag), new Symbol(sym.AttrList), new Symbol(sym.endTag)}, 
						{new Symbol(sym.nul), new Symbol(sym.nul), new Symbol(sym.nul)}
					}, 
					{
						{new Symbol(sym.nul), new Symbol(sym.nul), new Symbol(sym.nul)}, 
						{new Symbol(sym.attr), new Symbol(sym.AttrList), new Symbol(sym.nul)}, 
						{new Symbol(sym.Epsilon), new Symbol(sym.nul), new Symbol(sym.nul)}
					},
					{
						{new Symbol(sym.nul), new Symbol(sym.nul), new Symbol(sym.nul)}, 
						{new Symbol(sym.rTag), new Symbol(sym.endTag), new Symbol(sym.nul)}, 
						{new Symbol(sym.nul), new Symbol(sym.nul), new Symbol(sym.nul)}
					} 
				};
			
			gProd=prod;
		}


		//-------------------------------------
		//Парсер
		public void Parse(ArrayList tokensList)
		{
			//копия токен-листа
			gString=tokensList;
			// оба стека заносят по 1 символу, gStack получает еще и eof
			gStack.Push(new Symbol(sym.eof));
			gStack.Push(new Symbol(sym.Html));
			
			//В цикле:
			//stackTop - stack's token Type 
			//t - Current String's element Type
			Symbol stackTop, t;
			do
			{
				stackTop = (Symbol) gStack.Peek();
				// Relies on the lexer always ending the list with an eof token; otherwise,
				// indexing past the end throws.
				t = (Symbol) gString[gSymbol];

				//------- if top is a terminal -------
				if(stackTop.IsTerminal())
				{
					//------------------if case... ----------------
					//a) terminal on top and must be equals 
					//with tokensList with type and value.
					if(stackTop.Type == t.Type)
					{
						gStack.Pop();
						gSymbol++;
						continue;
					}
					//b) and sometimes terminal must be equels eof-token,
					//then parsing is over
					else if (stackTop.Type==sym.eof)
					{
						break;
					}
					else
					{
						// A terminal mismatch skips the input token and keeps the expected
						// terminal on the stack.
						Error20();
						continue;
					}
				}


					//------- if top is not a terminal ------
					//--------------------------------------
				else
				{
					//--------------В этом случае:-------------------------------------
					//Вычисляем индекс числовых представлений стоящих на вершине 
					//gStack и текущего в tokensList
					//и проверяем наличие этого значения в Switch-е
					int value = (int) stackTop.Type + (int) t.Type;
					
					switch(value)
					{
						case(101) :
						{
							SReplace(1, 1);
							continue;
						}
						case(102) :
						{
							SReplace(2,1);
							continue;
						}
						case(103) :
						{
							SReplace(3, 2);
							continue;
						}
						case(104) :
						{
							SReplace(4, 1);
							ProdOut("<"+t.Value);
							// Records the tag name so the matching close tag can be checked, or
							// synthesized if it is missing.
							tStack.Push(t.Value);		// в стэк - тип закрывающего тега
							continue;
						}
						case(202) :
						{
							SReplace(2,2);
							continue;
						}
						case(206) :
						{
							//выводим возвратить верхний токен стэка, а из стэка удаляем только если они
							//одинаковы, иначе оставляем и вручную посылаем эквивалент тому что есть
							top = (string) tStack.Peek();
							
							if(t.Value == top)
							{
								tStack.Pop();
								SReplace(6, 1);
								ProdOut("</"+t.Value+">");
							}
							else if(IsInStack(t.Value))
							{
								// A close tag that matches a deeper open tag makes the parser
								// insert a close for the tag directly above it first, and the
								// original close tag is retried on the next pass; for example,
								// with stack [b, a] and "</a>", "</b>" is inserted.
								String str = AboveInStack(t.Value);
								//вручную посылаем закрывающий тег
								gString.Insert(gSymbol, new Symbol(sym.rTag, str) );
								gSymbol++;
								gString.Insert(gSymbol, new Symbol(sym.endTag, "") );
								gSymbol--;
							}
							else if(tStack.Count != 0)
							{
								// An unmatched close tag and its endTag are skipped as two tokens.
								gSymbol++;
								gSymbol++;
							}
							else Error("(6)RightTag/(2)rTag & tStack is empty");
					
							continue;
						}
						case(305) :
						{
							SReplace(5, 1);
							ProdOut(" "+t.Value);
							continue;
						}
						case(405) :
						{
							SReplace(5, 2);
							ProdOut(">");
							continue;
						}
						case(503) :
						{
							SReplace(3, 1);
							ProdOut(t.Value);
							continue;
						}
						case(502) :
						{
							SReplace(2, 1);
							continue;
						}
						case(602) :
						{
							//сам разберет нужно рвать или не нужно
							Error1();
							continue;
						}
					}
					//в остальных случаях
					gSymbol++;
				}
			}while(stackTop.Type != sym.eof || t.Type != sym.eof);
		}



		//-----------------------------------------------
		//Функция конвертации. На вход - № цепочки, для которой определяется в какую цепочку конвертировать
		//в нашем случае меняем входную строку бинарных символов.
		//то есть на вершине стека терминал - в строку выбованной цепочки помещаем входной символ (терминал или нет)
		protected void SReplace(int prod, int subProd) {
			//Pop first symbol from gStack (Symbol on top) without symbol-error
			gStack.Pop();
			
			//prevent Epsilon replacement
            if(gProd[prod, subProd, 0].Type == sym.Epsilon) return;
			//non empty cell from gProd add in reverse mode
			for(int i=(gProdLength-1); i>=0; i--)
			{
				Symbol temp=gProd[prod, subProd, i];

				// The nul placeholder cells are not pushed.
				if (temp.Type != sym.nul) {
					gStack.Push(temp);
				}
						
			}
		}


		//Функция вывода XML-строки
		protected void ProdOut(String xmlStr)
		{
			xmlString += xmlStr;
		}
		
		
		//Функция возврата XML-строки
		public string XmlOut()
		{
			return xmlString;
		}


		//------------------
		//Error zone - begin
		
		//Error 1 - рвем тег
		protected void Error1()
		{
			if(tStack.Count == 0)
                Error("Unfixed HTML syntax error");
			// Inserts a synthetic close for the innermost open tag before the current token;
			// gSymbol stays on the inserted rTag.
			top = (string) tStack.Peek();
			
			gString.Insert(gSymbol, new Symbol(sym.rTag, top));
			gSymbol++;
			gString.Insert(gSymbol, new Symbol(sym.endTag, ""));
			gSymbol--;
		}
		
		//Error 2 - ни что не произошло - удаляем (пропускаем) ошибку такую вызвавшую
		//если не были поределены атрибуты таким образом, символ остается
		//в списке не обработанным и вызывет ошибку, т.е. пропускаем его на анализ.
		protected void Error20()
		{
			gSymbol++;
		}

		//Обработка ошибки
		protected void Error(string err) {
			throw new ErrorParserException(err);
		}
		//Error zone - over
		//------------------


		//Ф-я определения наличия токена в стеке
		//passages throug Stack, to search  
		protected bool IsInStack(string s)
		{
			IEnumerator en = tStack.GetEnumerator();
			while (en.MoveNext())
			{
				if ((string)en.Current == s) 
					return true;
			}
			return false;
		}

		//Ф-я возвращающая токен над найденным вышестоящим
		protected string AboveInStack(string s)
		{
			String aboveToken = "";
			IEnumerator en = tStack.GetEnumerator();
			// The enumeration runs from top to bottom, so the result is the entry one step nearer
			// the top than s, or "" if s is the top.
			while (en.MoveNext())
			{
				string s1 = (string)en.Current;
				//если нашли то возвращаем токен над ним
				if (s1 == s) 
					return aboveToken;
				//если не нашли, то сдвигаем стек
				aboveToken = s1;
			}
			return aboveToken;
		}

		//----------------------------------------
		//Stack and List output functions - begin
		
		//Печать стека
		protected void sPrint()
		{
			Console.WriteLine("==== gStack : ");
			IEnumerator en = gStack.GetEnumerator();
			while (en.MoveNext())
			{
				Console.WriteLine(((Symbol)en.Current).ToString());
			}
			Console.WriteLine();
		}

		//Печать токеновского стека
		protected void tPrint()
		{
			Console.WriteLine("==== ==== tStack : ");
			IEnumerator en = tStack.GetEnumerator();
			while (en.MoveNext())
			{
				Console.WriteLine(((string)en.Current));
			}
			Console.WriteLine();
		}

		//Печать списка
		protected void lPrint()
		{
			Console.WriteLine("==== gString : ");
			for(int i=0; i<gString.Count; i++)
			{
				Symbol s = (Symbol) gString[i];
				Console.WriteLine(s);
			}
		}
		//Stack and List output functions - over
		//--------------------------------------
	}
}
