using System.IO;
using System.Text;

namespace Example
{
    /// <summary>
    /// Writes lines on to the console, collapsing a line repeated frame after frame into one line
    /// with its count, as the editor console's Collapse does.
    /// </summary>
    public class CollapsingWriter : TextWriter
    {
        private readonly TextWriter target;
        private readonly StringBuilder line = new StringBuilder();
        private string lastLine;
        private int repeats;

        public CollapsingWriter(TextWriter target)
        {
            this.target = target;
        }

        public override Encoding Encoding
        {
            get { return target.Encoding; }
        }

        public override void Write(char value)
        {
            if (value == '\r')
            {
                return;
            }
            if (value != '\n')
            {
                line.Append(value);
                return;
            }

            string text = line.ToString();
            line.Clear();
            if (text == lastLine)
            {
                repeats++;
                return;
            }
            Flush();
            target.WriteLine(text);
            lastLine = text;
        }

        public override void Flush()
        {
            if (repeats > 0)
            {
                target.WriteLine("  (repeated " + repeats + " more times)");
                repeats = 0;
            }
            target.Flush();
        }
    }
}
