/*
 * Checks Streaming's copy helpers on in-memory streams: chunked copies with progress notifications
 * to the static Streaming.Subject, error reports through Trace, moves of byte ranges within one
 * stream and trimming a stream's head. Subject and Zipping are static and shared by every test, so
 * any test that attaches a Recorder or sets Zipping undoes it in finally.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using BackupAgent.Utils.IO;
using Xunit;

namespace BackupAgent.Utils.Tests
{
	public class StreamingTests
	{
		private static byte[] Bytes( int count )
		{
			// A varying pattern makes a copy that drops or reorders chunks fail the comparison;
			// for example, byte 37 is 259 mod 256 = 3.
			return Enumerable.Range( 0, count ).Select( i => (byte)( i * 7 ) ).ToArray();
		}

		[Fact]
		public void CopyStreamWhileZippingNotifiesTheSubject()
		{
			byte[] data = Bytes( 2500 );
			MemoryStream output = new MemoryStream();
			Recorder recorder = new Recorder();
			Streaming.Subject.Attach( recorder );
			try
			{
				Streaming.Zipping = true;
				Streaming.CopyStream( new MemoryStream( data ), output, 1000 );
				Streaming.Zipping = false;
				// With Zipping off, the same copy adds no update at all, since the recorder ends
				// with only the three entries from the first copy.
				Streaming.CopyStream( new MemoryStream( data ), new MemoryStream(), 1000 );
			}
			finally
			{
				Streaming.Zipping = false;
				Streaming.Subject.Detach( recorder );
			}

			Assert.Equal( data, output.ToArray() );
			// With a 1000-byte buffer over 2500 bytes, each chunk reports the running total: 1000,
			// 2000, then 2500 after the short last chunk.
			Assert.Equal( new object[] { 1000L, 2000L, 2500L }, recorder.Updates.Select( u => u.Value ) );
			Assert.All( recorder.Updates, u => Assert.Equal( "zipping-progress", u.Key ) );
		}

		private class FailingStream : MemoryStream
		{
			public FailingStream( byte[] data ) : base( data ) {}
			public override int Read( byte[] buffer, int offset, int count )
			{
				// The first Read succeeds and every later one throws, so exactly one 1000-byte
				// chunk is written before the failure.
				if ( Position > 0 )
					throw new IOException( "disk gone" );
				return base.Read( buffer, offset, count );
			}
		}

		[Fact]
		public void ReadFailureIsReportedAndPassedOn()
		{
			StringWriter log = new StringWriter();
			TextWriterTraceListener listener = new TextWriterTraceListener( log );
			Trace.Listeners.Add( listener );
			MemoryStream output = new MemoryStream();
			try
			{
				// The IOException is passed on to the caller after it has been traced.
				Assert.Throws<IOException>( () => Streaming.CopyStream( new FailingStream( Bytes( 3000 ) ), output, 1000 ) );
			}
			finally
			{
				Trace.Listeners.Remove( listener );
			}
			listener.Flush();

			// The chunk read before the failure stays written, and the trace holds both the Error:
			// prefix and the exception's message.
			Assert.Equal( 1000, output.Length );
			Assert.Contains( "Error: ", log.ToString() );
			Assert.Contains( "disk gone", log.ToString() );
		}

		[Fact]
		public void CopyStreamSimpleAndLegacy()
		{
			byte[] data = Bytes( 20000 );
			MemoryStream simple = new MemoryStream();
			Streaming.CopyStreamSimple( new MemoryStream( data ), simple );
			Assert.Equal( data, simple.ToArray() );

			byte[] large = Bytes( 1280000 );
			MemoryStream legacy = new MemoryStream();
			Recorder recorder = new Recorder();
			Streaming.Subject.Attach( recorder );
			try
			{
				Streaming.CopyStreamLEGACY( new MemoryStream( large ), legacy, 1000 );
			}
			finally
			{
				Streaming.Subject.Detach( recorder );
			}
			Assert.Equal( large, legacy.ToArray() );
			// once every 128 buffers, with what was written before that buffer
			Assert.Equal( 10, recorder.Updates.Count );
			// Worked through: 1280000 / 1000 = 1280 buffers gives 10 updates; the first comes
			// after 127 buffers, 127 × 1000 = 127000, and the second after 255, giving 255000.
			Assert.Equal( new object[] { 127000L, 255000L }, recorder.Updates.Take( 2 ).Select( u => u.Value ) );
			Assert.All( recorder.Updates, u => Assert.Equal( "bytes-copied", u.Key ) );
		}

		private static string Move( string text, long from, long to, long count )
		{
			MemoryStream stream = new MemoryStream();
			stream.Write( Encoding.ASCII.GetBytes( text ), 0, text.Length );
			// Source and destination are the same stream, so the move has to cope with overlap; a
			// buffer of 2 forces several chunks even for these short texts.
			Streaming.CopyStreamData( stream, stream, from, to, count, 2 );
			return Encoding.ASCII.GetString( stream.ToArray() );
		}

		[Fact]
		public void CopyStreamDataMovesOverlappingRangesBothWays()
		{
			// 01234 lands at offset 2. A plain front-to-back copy in 2-byte chunks would reread
			// the already overwritten bytes 2 and 3, so this result shows the overlap is handled.
			Assert.Equal( "0101234789", Move( "0123456789", 0, 2, 5 ) );
			// Moving backwards: 45678 lands at offset 1, and the bytes from offset 6 on keep their
			// old values.
			Assert.Equal( "0456786789", Move( "0123456789", 4, 1, 5 ) );
			// Writing past the end grows the stream: 5678 goes to offset 10, giving 14 bytes.
			Assert.Equal( "01234567895678", Move( "0123456789", 5, 10, 4 ) );
		}

		[Fact]
		public void TrimStreamStartDropsWhatIsBeforeThePosition()
		{
			MemoryStream stream = new MemoryStream();
			stream.Write( Encoding.ASCII.GetBytes( "headerpayload" ), 0, 13 );
			stream.Position = 6;
			// Position 6 is the cut: the six header bytes go, the rest moves to the start and the
			// position is reset to 0.
			Streaming.TrimStreamStart( stream );
			Assert.Equal( "payload", Encoding.ASCII.GetString( stream.ToArray() ) );
			Assert.Equal( 0, stream.Position );

			// at its end nothing is left
			stream.Position = stream.Length;
			// With the position at the end, all content is dropped and the length becomes 0.
			Streaming.TrimStreamStart( stream );
			Assert.Equal( 0, stream.Length );
		}
	}
}
