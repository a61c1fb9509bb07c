// Stand-in for the HyperText asset's styles: prints the font it is given.
using UnityEngine;

namespace Candlelight.UI
{
    public class HyperTextStyles : Object
    {
        private Font font;

        public Font Font
        {
            get { return font; }
            set { font = value; Debug.Log("Style " + name + " font: " + (value == null ? "none" : value.name)); }
        }
    }
}
