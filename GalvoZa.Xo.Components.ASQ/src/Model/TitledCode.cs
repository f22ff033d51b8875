/*
 * Pairs a display title with a code value. ToString returns only the title, so anything that shows
 * the object through ToString displays the title while Code stays on the object.
 */
namespace GalvoZa.Xo.Components.ASQ.Model
{
    public class TitledCode
    {
        private string _code = "";
        private string _title = "";

        public TitledCode(string aTitle, string aCode)
        {
            Title = aTitle; Code = aCode;
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }

        public override string ToString()
        {
            return Title;
        }
    }
}
