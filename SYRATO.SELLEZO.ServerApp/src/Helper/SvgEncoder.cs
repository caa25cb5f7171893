using System;

namespace SYRATO.SELLEZO.ServerApp_.Helper
{
    public static class SvgEncoder
    {
        /// <summary>
        /// Percent-encodes SVG markup so the views can put it into url('data:image/svg+xml,...').
        /// </summary>
        public static string EndcodeSvgIcon(string svgIcon)
        {
            return string.IsNullOrEmpty(svgIcon) ? svgIcon : Uri.EscapeDataString(svgIcon).Replace("'", "%27");
        }
    }
}
