/*
 * Bundle of search parameters passed to ISearchEngine.Find; the fields are readonly and set only
 * in the full constructor.
 */
namespace BackupAgent.Utils.Text.Search
{
	/// <summary>
	/// Summary description for SearchArgs.
	/// </summary>
	public class SearchArgs
	{
		public readonly SearchScope Scope;
		public readonly SearchExpression Match;
		public readonly SearchOptions Options;
		public readonly string Text;
		public readonly int Position;

		public SearchArgs(string text)
			: this(text, SearchScope.Forward, 0)
		{
		}
		/// <summary>
		/// The shorter constructors default to Forward scope, position 0, FullMatch, and options 0,
		/// which sets none of the SearchOptions flags.
		/// </summary>
		public SearchArgs(string text, SearchScope scope, int position)
			: this(text, scope, position, SearchExpression.FullMatch, 0)
		{
		}
		public SearchArgs(string text, SearchScope scope, int position, SearchExpression match, SearchOptions options)
		{
			this.Text = text;
			this.Scope = scope;
			this.Position = position;
			this.Match = match;
			this.Options = options;
		}
	}
}
