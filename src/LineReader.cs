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
        private int GetLineBreak(int startIndex, byte[] buffer)
        {
            int fileBufferLength = buffer.Length;

            for (int i = startIndex; i < fileBufferLength; i++)
            {
                // Only CR marks a break; a lone LF stays inside the line.
                if (buffer[i] == CarriageReturn)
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

            //Look for \r and treat it as the start of a two character line break.

            int breakPosition = 0, prevPos = 0;

            
            // Text after the last CR is never returned, so a final line without a break is
            // dropped.
            while ((breakPosition = GetLineBreak(breakPosition, buffer)) > -1)
            {                              

                string message = Encoding.ASCII.GetString(buffer, prevPos, breakPosition - prevPos);
                yield return message;

                //carriage return + line feed
                breakPosition += 2;
                prevPos = breakPosition;
                
            }   


        }

        void IDisposable.Dispose()
        {
        }
    }
}
