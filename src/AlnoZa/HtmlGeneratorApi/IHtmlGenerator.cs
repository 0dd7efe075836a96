/*
 * Declares an HTML generator that initialises with an output path and optional settings, adds
 * files, and generates with a player colour.
 */
using AlnoZa.Utils;

namespace AlnoZa.HtmlGeneratorApi
{
	public interface IHtmlGenerator
	{
		void Init(string outputPath, HtmlGenerationSettings settings);
		void Init(string outputPath);
		void Add(object file);
		void Generate(int playerColor);
	} 
}
