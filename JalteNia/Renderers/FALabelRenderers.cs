/*
 * Supplies Button and Label subclasses whose FontFamily is preset to the FontAwesome typeface.
 * Setting Text to one of the one-character strings in FAIconLabel.Icon then shows an icon rather
 * than letters. Both classes repeat the same constructor pair and constant, and neither changes
 * any other behaviour of its base control.
 */
using Xamarin.Forms;

namespace JalteNia.Renderers
{
    public class FAIconButton : Button

    {

        /// <summary>
        /// A call with no arguments binds to this overload rather than the optional-parameter one,
        /// because C# prefers the candidate that needs no default value filled in.
        /// </summary>
        public FAIconButton(){
            FontFamily = FAIconButton.Typeface;
        }

        /// <summary>
        /// Used when a glyph string is passed, e.g. new FAIconButton(FAIconLabel.Icon.Home);
        /// passing null leaves Text null and the button blank.
        /// </summary>
        public FAIconButton(string fontAwesomeIcon = null){
            FontFamily = FAIconButton.Typeface;
            Text = fontAwesomeIcon;
         }

        /// <summary>
        /// A const, so its value is copied into every assembly that reads it, and those callers
        /// must be rebuilt if it changes.
        /// </summary>
        public const string Typeface = @"FontAwesome";
    }

    public class FAIconLabel : Label

    {

        public FAIconLabel(){
            FontFamily = FAIconLabel.Typeface;
        }

        public FAIconLabel(string fontAwesomeIcon = null){
            FontFamily = FAIconLabel.Typeface;
            Text = fontAwesomeIcon;
         }

        public const string Typeface = @"FontAwesome";
        /// <summary>
        /// Each field is a single character meant to be drawn in the FontAwesome font. They are
        /// static readonly rather than const, so they can't appear in attributes or switch case
        /// labels.
        /// </summary>
        public static class Icon
        {
            public static readonly string Bars = "\uf0c9";
            public static readonly string User = "\uf007";
            public static readonly string Cog = "\uf013";
            public static readonly string Cogs = "\uf085";
            public static readonly string LogOut = "\uf08b";
            public static readonly string Home = "\uf015";
            public static readonly string CloudUpload = "\uf093";
            public static readonly string Paperclip = "\uf0c6";
            public static readonly string PlusCircle = "\uf055";
            public static readonly string FileAlt = "\uf15c";
            public static readonly string File = "\uf15b";
            public static readonly string Tasks = "\uf0ae";
            public static readonly string List_OL = "\uf0cb";
            public static readonly string Angle_Down = "\uf107";
            public static readonly string Arrow_Down = "\uf063";
            /// <summary>
            /// Holds the same character as Bars, so the two names draw the same glyph.
            /// </summary>
            public static readonly string Bars_3 = "\uf0c9";
            public static readonly string List_Alt = "\uf022";
            public static readonly string SiteMap = "\uf0e8";
            public static readonly string Window_Minimize = "\uf2d1";
            public static readonly string Arrow_Left = "\uf060";
            public static readonly string Arrow_Right = "\uf061";
            public static readonly string Camera = "\uf030";
            public static readonly string VideoCamera = "\uf03d";
            public static readonly string FileVideo = "\uf1c8";
            public static readonly string FileImage = "\uf1c5";
            public static readonly string Comment = "\uf075";
            public static readonly string Trash = "\uf1f8";
            public static readonly string Play_Circle = "\uf144";
            public static readonly string Sort_AZDown = "\uf15d";
            public static readonly string Sort_19Down = "\uf162";
            public static readonly string Xray = "\uf497";

        }
    }
}
