/*
 * Copies bytes between streams in three ways: a whole-stream copy, a block move of a range within
 * or between streams, and a trim that drops the start of a stream. CopyStream reports read and
 * write errors to the diagnostics service before rethrowing. While the shared Zipping flag is on,
 * it also sends each new input position to the static Subject. CopyStreamData moves a range in
 * chunks and picks the copy direction from where source and destination lie, so overlapping ranges
 * in one stream keep unread data intact. TrimStreamStart builds on it.
 */
using System;
using System.IO;

using BackupAgent.Diagnostics.Interfaces;
using BackupAgent.Interfaces;

namespace BackupAgent.Utils.IO
{
	public class Streaming
	{
		/// <summary>
		/// A shared, writable default used by every overload that takes no buffer size.
		/// </summary>
		public static int DefaultBufferSize = 8096;
        public static INotifier Subject = new Subject("BackupAgent.Utils.IO.Streaming");
        /// <summary>
        /// Process-wide switch; when true, CopyStream notifies Subject after each written chunk.
        /// </summary>
        public static bool Zipping = false;
        
        public static void CopyStream(Stream inputStream, Stream outputStream)
		{
			CopyStream(inputStream, outputStream, DefaultBufferSize);
		}
		
		/// <summary>
		/// Reads until Read returns 0, with no flush or progress notice. Unlike CopyStream, it
		/// never reads Position or Length, so it also works on streams that cannot seek.
		/// </summary>
		public static void CopyStreamSimple(Stream inputStream, Stream outputStream)
		{
			int count;
			byte[] buffer = new byte[DefaultBufferSize];
			while((count = inputStream.Read(buffer,0, buffer.Length)) > 0)
			{
				outputStream.Write(buffer, 0, count);
			}
		}

        /// <summary>
        /// Copy from input to output streams using a buffer.
        /// The Output stream is flushed after the last written pack.
        /// </summary>
        /// <param name="inputStream">Source Stream</param>
        /// <param name="outputStream">Destination Stream</param>
        /// <param name="bufferSize">buffer size in bytes</param>
        public static void CopyStream(Stream inputStream, Stream outputStream, int bufferSize)
		{
			byte[] buffer = new byte[bufferSize];
            int count = 0;
			// The loop test needs a seekable input. The real exit is the zero-length read below,
			// which flushes the output before leaving.
			while((inputStream.Position <= inputStream.Length))
			{

                try
                {
                    count = inputStream.Read(buffer, 0, buffer.Length);
                }
                catch (Exception e)
                {
                    // A read error is reported and passed on to the caller, as a write error is.
                    DiagnosticsService.GetDiagnosticsService().ReportDiaganostigInformation(DiagnosticLevel.Error, new Object[] { inputStream, outputStream, bufferSize }, e.Message);
                    throw;
                }

				if (count > 0)
				{
                    try
                    {
                        outputStream.Write(buffer, 0, count);
                    }
                    catch(Exception e)
                    {
                        DiagnosticsService.GetDiagnosticsService().ReportDiaganostigInformation(DiagnosticLevel.Error, new Object[] { inputStream, outputStream, bufferSize }, "error during write: " + e.Message);
                        throw;
                    }

                    if (Zipping)
                    {
                        // Sends the input position, not the number of bytes written.
                        Subject.Notify("zipping-progress", inputStream.Position);
                    }
                }
                else
				{
                    outputStream.Flush();
                    break;
				}
			}
		}

        public static void CopyStreamLEGACY(Stream inputStream, Stream outputStream)
        {
            CopyStreamLEGACY(inputStream, outputStream, DefaultBufferSize);
        }

        public static void CopyStreamLEGACY(Stream inputStream, Stream outputStream, int bufferSize)
        {
            byte[] buffer = new byte[bufferSize];
            while (true)
            {
                int count = inputStream.Read(buffer, 0, buffer.Length);

                if (count <= 0)
                {
                    break;
                }

                // Progress is only sent for inputs over 1000000 bytes, and only when the position
                // is an exact multiple of 128 buffers. With the default size that is every 1036288
                // bytes. The value sent is the output length before the current chunk is written.
                if (inputStream.Length > 1000000)
                {
                    long currentPosition = inputStream.Position / (buffer.Length * 128);
                    Double streamPosition = inputStream.Position;
                    Double currentProgress = streamPosition / (buffer.Length * 128);

                    // The integer and floating-point quotients are equal only when the division is
                    // exact.
                    if (currentPosition == currentProgress)
                    {
                        Subject.Notify("bytes-copied", outputStream.Length);
                    }
                }

                outputStream.Write(buffer, 0, count);
                
            }
        }
		
		public static void CopyStreamData(Stream inputStream, Stream outputStream,  
										  long sourcePosition, long destinationPosition,  long count)
		{
			CopyStreamData(inputStream, outputStream, sourcePosition, destinationPosition, count, DefaultBufferSize);
		}
			
		/// <summary>
		/// Copies count bytes from sourcePosition in inputStream to destinationPosition in
		/// outputStream; both may be one stream with overlapping ranges. Moving data to a lower
		/// offset copies front to back. Moving to the same or a higher offset copies back to front,
		/// so no source byte is overwritten before it is read.
		/// </summary>
		public static void CopyStreamData(Stream inputStream, Stream outputStream,  long sourcePosition, 
										  long destinationPosition,  long count, int bufferSize)
		{
			// extend the file if needed
			if (destinationPosition + count > outputStream.Length)
			{
				// Growing first lets chunks be written past the old end; the output must support
				// SetLength.
				outputStream.SetLength(destinationPosition + count);
			}
			
			// True when data moves to a lower offset; the walk then starts at the front of the
			// range.
			bool moveForward = sourcePosition > destinationPosition;
			long sourceEndPosition = sourcePosition + count;
			long changeInPosition = destinationPosition - sourcePosition;
			
			// Caps the buffer at count. A count of 0 gives a zero-length buffer, and nothing is
			// copied.
			bufferSize = count > bufferSize? bufferSize: (int) count;
			byte[] buffer = new byte[bufferSize];
			// For example, source 100, destination 0, count 20000 and buffer 8096 give chunks
			// starting at 100, 8196 and 16292. The last chunk is cut to 3808 bytes so it ends at
			// 20100.
			long currentSourcePosition = moveForward? sourcePosition: sourceEndPosition - bufferSize ;
			
			while(count > 0)
			{
				inputStream.Position = currentSourcePosition;
				// Only what a read gives is written; a short read leaves the rest of that chunk
				// of the destination as it was.
				int read = inputStream.Read(buffer, 0, bufferSize);
				
				outputStream.Position = currentSourcePosition + changeInPosition;
				outputStream.Write(buffer, 0, read);

				if (moveForward)
				{
					currentSourcePosition = currentSourcePosition + bufferSize;

					if (currentSourcePosition + bufferSize > sourceEndPosition)
					{
						if (currentSourcePosition >= sourceEndPosition)
						{
							break;
						}
						else
						{
							bufferSize = (int) (sourceEndPosition - currentSourcePosition);
						}
					}
				}
				else
				{
					// Walking backward with source 0, destination 100, count 20000 and buffer
					// 8096, chunks start at 11904 and 3808. The next start, -4288, is clamped to 0
					// with a size of 3808.
					currentSourcePosition = currentSourcePosition - bufferSize;
					
					if (currentSourcePosition < sourcePosition)
					{
						if (currentSourcePosition + bufferSize <= sourcePosition)
						{
							break;
						}
						else
						{
							bufferSize = (int) (currentSourcePosition + bufferSize - sourcePosition);
							currentSourcePosition = sourcePosition;
						}
					}
				}
			}
		}

		public static void TrimStreamStart(Stream stream)
		{
			TrimStreamStart(stream, Streaming.DefaultBufferSize);
		}
		/// <summary>
		/// Moves the bytes from the current position to the front and cuts the length to them. A
		/// 1000-byte stream at position 300 becomes its former bytes 300 to 999, 700 bytes long,
		/// with position 0.
		/// </summary>
		public static void TrimStreamStart(Stream stream, int bufferSize)
		{
			TrimStreamStart(stream, stream.Position, bufferSize);
		}
		public static void TrimStreamStart(Stream stream, long position, int bufferSize)
		{
			long newLength = stream.Length - stream.Position;
			CopyStreamData(stream, stream, position, 0, newLength, bufferSize);
			stream.SetLength(newLength);
			stream.Position = 0;
		}
	}
}
