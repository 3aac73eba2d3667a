/*
 * Pins the behaviour of the text helpers: string cutting and joining, URI escaping, byte
 * conversions, time and size formatting, MessageFormat, StringObject conversions and the Encriptor
 * encodings. Several results depend on culture, such as the decimal point in 1.5 KB, so each test
 * runs under the invariant culture.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Threading;
using BackupAgent.Utils.Text;
using Xunit;

namespace BackupAgent.Utils.Tests
{
	public class TextTests
	{
		public TextTests()
		{
			// xUnit builds a new instance per test, so this runs before every test, on the thread
			// that runs it.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		}

		[Fact]
		public void StringUtilsCutAndJoinText()
		{
			// Only the first separator counts: CopyBefore gives key, CopyAfter gives value=x, and
			// a missing separator gives an empty string.
			Assert.Equal( "key", StringUtils.CopyBefore( "=", "key=value=x" ) );
			Assert.Equal( "value=x", StringUtils.CopyAfter( "=", "key=value=x" ) );
			Assert.Equal( "", StringUtils.CopyAfter( "#", "key=value" ) );
			string before, after;
			StringUtils.CopyBeforeAndAfter( "::", "a::b", out before, out after );
			Assert.Equal( new[] { "a", "b" }, new[] { before, after } );

			// Every character is escaped, letters included, and unescaping turns %2F back into a
			// slash.
			Assert.Equal( "%61%20%2F", StringUtils.EscapeUriString( "a /" ) );
			Assert.Equal( "a /b", StringUtils.UnescapeUriString( "%61%20%2Fb" ) );
			Assert.Equal( "x\ny\nz", StringUtils.StringArrayToString( new[] { "x", "y", "z" } ) );
			// Outer spaces and one pair of outer quotes are removed, while inner quotes stay.
			Assert.Equal( "a \"b\" c", StringUtils.RemoveQuotations( "  \"a \"b\" c\"  " ) );

			ArrayList list = new ArrayList { "old" };
			// The list is cleared before filling, since old is gone, and empty or null entries are
			// skipped.
			StringUtils.StringArrayToList( new[] { "a", "", null, "b" }, list );
			Assert.Equal( new object[] { "a", "b" }, list.ToArray() );

			// The bool switches case-insensitive matching on; the result is the index, or -1 when
			// nothing matches.
			Assert.Equal( 1, StringUtils.IndexOfString( new[] { "x", "Profile" }, "PROFILE", true ) );
			Assert.Equal( -1, StringUtils.IndexOfString( new[] { "x", "Profile" }, "PROFILE", false ) );
			Assert.True( StringUtils.ContainString( new[] { "x" }, "x", false ) );
		}

		[Fact]
		public void StringUtilsBytes()
		{
			byte[] bytes = StringUtils.StringToBytes( "Aé€" );
			// Two bytes per character, high byte first: A is 00 41, é is 00 E9 and € is 20 AC.
			Assert.Equal( new byte[] { 0, 0x41, 0, 0xE9, 0x20, 0xAC }, bytes );
			Assert.Equal( "Aé€", StringUtils.BytesToString( bytes ) );

			byte[] list = { (byte)'a', 0, (byte)'b', 0, 0, 0, (byte)'c', 0, 0, 0, 0, 0, (byte)'d', 0 };
			// BytesToArray reads two-byte characters low byte first. A 00 00 pair ends a string,
			// and a second pair right after it ends the list, so d is never read.
			Assert.Equal( new[] { "ab", "c" }, StringUtils.BytesToArray( list, true ) );
			Assert.Equal( new[] { "€" }, StringUtils.BytesToArray( new byte[] { 0xAC, 0x20, 0, 0 }, true ) );
			// With false, the same bytes decode to ¬ rather than €.
			Assert.Equal( new[] { "¬" }, StringUtils.BytesToArray( new byte[] { 0xAC, 0x20, 0, 0 }, false ) );
		}

		[Fact]
		public void StringUtilsObjectsTimesAndSizes()
		{
			// Arrays join with CRLF, whole numbers print as digits, and a byte array decodes as
			// BytesToString does; a double throws a plain Exception.
			Assert.Equal( "a\r\nb", StringUtils.ObjectToString( new[] { "a", "b" } ) );
			Assert.Equal( "", StringUtils.ObjectToString( new string[0] ) );
			Assert.Equal( "42", StringUtils.ObjectToString( 42L ) );
			Assert.Equal( "7", StringUtils.ObjectToString( 7 ) );
			Assert.Equal( "A", StringUtils.ObjectToString( new byte[] { 0, 0x41 } ) );
			Assert.Throws<Exception>( () => StringUtils.ObjectToString( 1.5 ) );

			// 90061 seconds is one day plus 3661 seconds, which is 01:01:01; a negative count
			// prints as zero time.
			Assert.Equal( "1 day(s), 01:01:01", StringUtils.FormatTime( 90061 ) );
			Assert.Equal( "1 day(s), 00:00:00", StringUtils.FormatTime( 86400 ) );
			Assert.Equal( "00:00:00", StringUtils.FormatTime( -5 ) );

			// Exactly 1024 stays in bytes, while 1536 becomes 1.5 KB; a negative size shows 0 B.
			Assert.Equal( "1024 B", StringUtils.DisplaySizeFromBytes( 1024 ) );
			Assert.Equal( "1.5 KB", StringUtils.DisplaySizeFromBytes( 1536 ) );
			Assert.Equal( "2 TB", StringUtils.DisplaySizeFromBytes( 2.0 * 1024 * 1024 * 1024 * 1024 ) );
			Assert.Equal( "0 B", StringUtils.DisplaySizeFromBytes( -1 ) );
			// BytesToStr prints whole units, shows < 1 for small sizes and - for negative ones.
			Assert.Equal( "5", StringUtils.BytesToStr( 5500000 ) );
			Assert.Equal( "< 1", StringUtils.BytesToStr( 10 ) );
			Assert.Equal( "-", StringUtils.BytesToStr( -1 ) );
		}

		[Fact]
		public void MessageFormatStringObjectAndConditions()
		{
			Assert.Equal( "3 of 4 files", MessageFormat.DoFormat( "{0} of {1} files", 3, 4 ) );
			Assert.Equal( "a-b-c-d", MessageFormat.DoFormat( "{0}-{1}-{2}-{3}", "a", "b", "c", "d" ) );
			// A placeholder with no matching argument throws FormatException.
			Assert.Throws<FormatException>( () => MessageFormat.DoFormat( "{1}", "only one" ) );

			object tag = new object();
			StringObject item = new StringObject( "Documents", tag );
			// StringObject converts implicitly to its text; converting a plain string to it leaves
			// Object null.
			string text = item;
			Assert.Equal( "Documents", text );
			Assert.Same( tag, item.Object );
			Assert.Null( ( (StringObject)"plain" ).Object );

			Assert.Equal( 1, Conditions.IIF( true, 1, 2 ) );
			Assert.Equal( "no", Conditions.SIF( false, "yes", "no" ) );
		}

		[Fact]
		public void EncriptorRoundTrips()
		{
			// EncodeTo64 gives the Base64 of the text, but é does not survive the round trip and
			// comes back as ?.
			Assert.Equal( "c2VjcmV0", Encriptor.EncodeTo64( "secret" ) );
			Assert.Equal( "secret", Encriptor.DecodeFrom64( "c2VjcmV0" ) );
			Assert.Equal( "?", Encriptor.DecodeFrom64( Encriptor.EncodeTo64( "é" ) ) );

			// Decoding with the same key restores the text, and the encoded form must not contain
			// StringConstants.ZERO.
			string hidden = Encriptor.XOREncript( "password", "key" );
			Assert.NotEqual( "password", hidden );
			Assert.DoesNotContain( StringConstants.ZERO, hidden );
			Assert.Equal( "password", Encriptor.XORDecript( hidden, "key" ) );
			// a character equal to its key character stays as it is
			Assert.Equal( "k", Encriptor.XOREncript( "k", "k" ) );
		}
	}
}
