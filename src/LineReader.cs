using System;
using System.Collections.Generic;
using System.Text;

namespace SmartReports
{
    /// <summary>
    /// Splits a byte buffer of ASCII log text into lines.
    /// </summary>
    class LineReader : IDisposable
    {

        const byte CarriageReturn = 13; //Carriage Return
        const byte LineFeed = 10; //Line Feed

        public LineReader()
        {
        }

        /// <summary>
        /// The length of the line break after the line last returned.
        /// </summary>
        public int LineBreakLength { get; private set; }
        private int GetLineBreak(int startIndex, byte[] buffer)
        {
            int fileBufferLength = buffer.Length;

            for (int i = startIndex; i < fileBufferLength; i++)
            {
                // CR or LF marks a break.
                if (buffer[i] == CarriageReturn || buffer[i] == LineFeed)
                {
                    return i;
                }
            }
            return -1;


        }
        public IEnumerable<string> GetAllLines(byte[] buffer)
        {
            //IBIS switch between CR/LF line endings in their log files,
            //depending on the age of the software that wrote it.

            //Look for \r or \n; \r followed by \n is a two character line break.

            int breakPosition = 0, prevPos = 0;

            
            // Text after the last break is never returned, so a final line without a break is
            // dropped.
            while ((breakPosition = GetLineBreak(breakPosition, buffer)) > -1)
            {                              

                string message = Encoding.ASCII.GetString(buffer, prevPos, breakPosition - prevPos);
                //carriage return + line feed, or a lone carriage return or line feed
                LineBreakLength = buffer[breakPosition] == CarriageReturn && breakPosition + 1 < buffer.Length && buffer[breakPosition + 1] == LineFeed ? 2 : 1;
                yield return message;

                breakPosition += LineBreakLength;
                prevPos = breakPosition;
                
            }   


        }

        void IDisposable.Dispose()
        {
        }
    }
}
