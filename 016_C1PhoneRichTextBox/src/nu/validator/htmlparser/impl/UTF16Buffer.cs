namespace nu.validator.htmlparser.impl
{
    /// <summary>
    /// A window over a char array; start moves forward as the tokenizer consumes chars, and end is
    /// an absolute index, not a length.
    /// </summary>
    internal class UTF16Buffer
    {
        private char[] buffer;

        private int start;

        private int end;

        public UTF16Buffer(char[] buffer, int start, int end)
        {
            this.buffer = buffer;
            this.start = start;
            this.end = end;
        }

        /**
         * Gets the start.
         * 
         * @return the start
         */

        public int getStart()
        {
            return start;
        }

    /**
     * Sets the start.
     * 
     * @param start
     *            the start to set
     */

        public void setStart(int start)
        {
            this.start = start;
        }

    /**
     * Gets the buffer.
     * 
     * @return the buffer
     */

        public char[] getBuffer()
        {
            return buffer;
        }

    /**
     * Gets the end.
     * 
     * @return the end
     */

        public int getEnd()
        {
            return end;
        }

    /**
     * Returns <code>true</code> iff {@link #start} is smaller than {@link #end}.
     * 
     * @return a boolean
     */

        public bool hasMore()
        {
            return start < end;
        }

    /**
     * Adjust.
     * 
     * @param lastWasCR
     *            the last was cr
     */

        public void adjust(bool lastWasCR)
        {
            // The caller checks hasMore before this call, so buffer[start] is always inside the
            // window.
            if (lastWasCR && buffer[start] == '\n')
            {
                start++;
            }
        }

    /**
     * Sets the end.
     * 
     * @param end
     *            the end to set
     */

        public void setEnd(int end)
        {
            this.end = end;
        }
    }
}
