/*
 * Runs HTML text through four stages in order: SrcPreLexer cleanup, SrcLexer tokenizing, PreParser
 * closing of a list of tag names, and SrcParser. It returns the parser's XML and reference output
 * either as strings or as loaded XmlDocuments. Each stage's own exception type, and any other
 * failure in it, is turned into an ErrorHtmlParserException naming that stage.
 */
using System;
using System.Xml;

namespace VeldaRen.htmlParser
{
	public class StmlParser
	{
		private string htmlString = "";

		public void Parser (string htmlString, out string xmlString, out string refString)
		{
			this.htmlString = htmlString;
			string preLexedSrc = "";
			SrcPreLexer srcPreLexer = new SrcPreLexer();
			
			try
			{
				// Lower-casing comes first because the blanking steps look for lower-case markers
				// such as "<script" and "<!doctype".
				preLexedSrc = srcPreLexer.toLower(htmlString);
				preLexedSrc = srcPreLexer.deleteComments(preLexedSrc);
				preLexedSrc = srcPreLexer.deleteScripts(preLexedSrc);
				preLexedSrc = srcPreLexer.deleteTag(preLexedSrc,"<!doctype");
				preLexedSrc = srcPreLexer.replaceSimbol(preLexedSrc);
			}
			catch (ErrorPreLexerException e)
			{
				Console.WriteLine(e.ToString());
				throw new ErrorHtmlParserException("SrcPreLexer Error");
			}
			catch
			{
				throw new ErrorHtmlParserException("Unknown error in SrcPreLexer");
			}

			// Llamada al lexer
			System.Collections.ArrayList tokenList = null;
			SrcLexer srcLexer = new SrcLexer();
			
			try
			{
				tokenList = srcLexer.TokenList(preLexedSrc);
			}
			catch (ErrorLexerException e)
			{
				Console.WriteLine(e.ToString());
				throw new ErrorHtmlParserException("SrcLexer Error");
			}
			catch
			{
				 throw new ErrorHtmlParserException("Unknown error in SrcLexer");
  			}

			// Llamada al preparser
			PreParser srcPreParser = new PreParser();
			
			try
			{
				// These calls return nothing, and the same tokenList object is then handed to the
				// parser, so whatever they do has to act on that list.
				srcPreParser.CloseOpenedTags(tokenList,"meta");
				srcPreParser.CloseOpenedTags(tokenList,"img");
				srcPreParser.CloseOpenedTags(tokenList,"input");
				srcPreParser.CloseOpenedTags(tokenList,"dd");
				srcPreParser.CloseOpenedTags(tokenList,"dt");
				srcPreParser.CloseOpenedTags(tokenList,"dl");
				srcPreParser.CloseOpenedTags(tokenList,"area");
				srcPreParser.CloseOpenedTags(tokenList,"base");
				srcPreParser.CloseOpenedTags(tokenList,"frame");
				srcPreParser.CloseOpenedTags(tokenList,"link");
				srcPreParser.CloseOpenedTags(tokenList,"param");
			}
			catch (ErrorPreParserException)
			{
				// Unlike the other stages, a PreParser exception is not written to the console
				// before being replaced.
				throw new ErrorHtmlParserException("PreParser Error");
			}
			catch
			{
				 throw new ErrorHtmlParserException("Unknown error in PreParser");
  			}
			
			// Llamada al parser
			SrcParser srcParser = new SrcParser();
			
			try
			{
				srcParser.Parse(tokenList);
			}
			catch (ErrorParserException e)
			{
				Console.WriteLine(e.ToString());
				throw new ErrorHtmlParserException("Parser Error");
			}
			catch
			{
				throw new ErrorHtmlParserException("Unknown error in Parser");
  			}
			
			
			// The outputs are read only after Parse has returned without throwing.
			xmlString = srcParser.XmlOut();
			refString = srcParser.RefOut();
		}
		
		public void Parser2DOM (string htmlString, out XmlDocument xmlDoc, out XmlDocument refDoc)
		{
			xmlDoc = new XmlDocument();
			refDoc = new XmlDocument();
			
			this.htmlString = htmlString;
			
			string xmlStr;
			string refStr;
			
			// Exceptions from Parser pass through unchanged; only XML loading failures below are
			// converted here.
			this.Parser(htmlString,out xmlStr, out refStr); 
			
			try
			{
				xmlDoc.LoadXml(xmlStr);
			}
			catch (XmlException e)
			{
				Console.WriteLine(e.ToString());
				// Error throws, so refStr is never loaded when xmlStr fails to load.
				Error("DOM XML document have not created.");
			}
			
			try
			{
				refDoc.LoadXml(refStr);
			}
			catch (XmlException e)
			{
				Console.WriteLine(e.ToString());
				Error("DOM REF document have not created.");
			}
		}

		protected void Error(string err)
		{
			throw new ErrorHtmlParserException(err);
		}
	}
}
