using System;

namespace VeldaRen.htmlParser
{
	public class PreLexer
	{
		public PreLexer() {}
		
		//Функция преобразования текста в строчные буквы
		public string toLower(string htmlString)
		{
			return htmlString.ToLower();
		}

		//*****Функция удаления комментариев******
		public string deleteComments(string htmlString)
		{
			// Each search restarts at the splice point, so nested or repeated blocks are removed
			// one after another.
			string source = htmlString;
			int forwardIndx = 0;

			while(true)
			{
				int begIndex = source.IndexOf("<!--", forwardIndx) ;
				// The end marker is searched from the opener when there is one, so a stray "-->"
				// before the next "<!--" stays in the text.
				int endIndex = source.IndexOf("-->", Math.Max(begIndex, forwardIndx));
				if(begIndex>=0 && endIndex>=0)
				{
					string res1=source.Substring(0, begIndex);
					string res2=source.Substring(endIndex+3);
					source=res1+res2;
					// An unmatched opener, or a closer with no opener after it, throws instead of
					// silently keeping part of a block.
					forwardIndx=begIndex;
				}
				else if (begIndex>=0 && endIndex<0) error("deleteComments");
				else if (begIndex<0 && endIndex>=0) error("deleteComments");
				else break;
			}
			return source;
		}
				

//**********************		
		//Функция удаления скриптов
		public string deleteScripts(string htmlString)
		{
			string source = htmlString;
			int forwardIndx = 0;

			while(true)
			{
				int begIndex = source.IndexOf("<script", forwardIndx) ;
				int endIndex = source.IndexOf("</script>", Math.Max(begIndex, forwardIndx));
				if(begIndex>=0 && endIndex>=0)
				{
					string res1=source.Substring(0, begIndex);
					// 9 is the length of "</script>", so the whole closing tag is removed.
					string res2=source.Substring(endIndex+9);
					source=res1+res2;
					forwardIndx=begIndex;
				}
				else if (begIndex>=0 && endIndex<0) error("deleteScripts");
				else if (begIndex<0 && endIndex>=0) error("deleteScripts");
				else break;
			}
			return source;
		}

		
		//Функция удаления тэга - может быть любого
		public string deleteTag(string htmlString, string tag)
		{
			string source = htmlString;
			int forwardIndx = 0;

			while(true)
			{
				int begIndex = -1;
				int endIndex = -1;
			
				begIndex = source.IndexOf(tag, forwardIndx) ;
				if(begIndex >= 0) 
				{
					endIndex = source.IndexOf(">", begIndex) ;
				}
				
				if(begIndex>=0 && endIndex>=0)
				{
					string res1=source.Substring(0, begIndex);
					string res2=source.Substring(endIndex+1);
					source=res1+res2;
					forwardIndx=begIndex;
				}
				else if (begIndex>=0 && endIndex<0) error("deleteTag");
				else if (begIndex<0 && endIndex>=0) error("deleteTag");
				else break;
				
			}
			return source;
		}

		
//**********************		
		//Функция замены специальных символов (&nbsp ;)
		public string replaceSimbol(string htmlString, string repSimbol)
		{	
			string source = htmlString;
			int forwardIndx = 0;
			int L=0;

			while(true)
			{
				int begIndex = -1;
				int endIndex = -1;
				
				L = source.Length;
				
				begIndex=source.IndexOf('&', forwardIndx);
				// A ';' is only looked for within 10 characters of '&'; for example, "&nbsp;" is
				// found but a distant ';' is not.
				if(begIndex>=0) endIndex = source.IndexOf(";", begIndex, Math.Min(10, L - begIndex));
				
				if(begIndex>=0 && endIndex>=0)
				{
					string res1=source.Substring(0, begIndex);
					string res2=source.Substring(endIndex+1);
					source=res1+repSimbol+res2;
					forwardIndx=begIndex+repSimbol.Length;
				}
				else if (begIndex>=0 && endIndex<0) 
				{
					string res1=source.Substring(0, begIndex);
					string res2=source.Substring(begIndex+1);
					// A lone '&' becomes '*' so it cannot reappear and loop forever.
					source=res1+"*"+res2;
					forwardIndx=begIndex;
				}
				else if (begIndex<0 && endIndex>=0) error("replaceSimbol (begIndex=" + begIndex + " endIndex=" + endIndex + ")" );

				else break;
			
			}
			return source;		
		}
		

		//-------------------------------------------
		//Функция добавления отсутствующих закр.тэгов
		public string addUnclosed(string htmlString, string tag, string add)
		{
			string source = htmlString;
			int forwardIndx = 0;
			int L, begIndex, endIndex;
			int countNeedChar = 0;

			while(true)
			{
				L = source.Length;
				
				begIndex = source.IndexOf(tag, forwardIndx);
				
				//countNeedChar - кол-во символов
				//вычисляемое с точностью до 1 символа
				if(begIndex >= 0) 
				{
					// Position just after the '>' of the found tag; the close tag is inserted
					// there when it is missing.
					countNeedChar = (source.IndexOf('>', begIndex)+1);
					
					//работаем до первого вхождения любого тэга 
					forwardIndx = source.IndexOf('<', countNeedChar);
					// With no '<' after the tag, the close tag is looked for at the end.
					if(forwardIndx < 0) forwardIndx = L;
					
					//вычисления для необходимого и достаточного количества символов
					int count=0;
					// The search window is limited to add.Length, so a close tag only counts if it
					// starts exactly at the next '<'.
					if(forwardIndx + add.Length <= L) {
						count = add.Length;
					} else {
						count = L-forwardIndx;
					}
					
					endIndex = source.IndexOf(add, forwardIndx, count);
				}
				else endIndex = -1;
				
				if(begIndex>=0 && endIndex<0)
				{
					String str1 = source.Substring(0, countNeedChar);
					String str2 = source.Substring(countNeedChar);
					// forwardIndx already points past the inserted position, so the next loop
					// finds this same close tag and moves on.
					source = str1 + add + str2;
				}
                else if (begIndex>=0 && endIndex>=0) 
				{
					forwardIndx=endIndex+add.Length;
				}
				else if (begIndex<0 && endIndex<0) break;
				else error("addUnclosed");
			}
			return source;
		}

		//**********Функция обработки ошибок***********
		protected void error(string err) {
			throw new ErrorPreLexerException(err);
		}
	}
}
