// Stand-in for the browser's mshtml interop assembly: the browser engine renders and implements
// these pages; this holds only the interfaces the program casts a page's document to, in the forms
// it calls them. The program builds against it only where the browser's own interop assembly isn't
// installed (Linux, CI): casting the browser's COM document to these interfaces fails. Where Visual
// Studio installed Microsoft.mshtml.dll (Program Files (x86)\Microsoft.NET\Primary Interop
// Assemblies), src/MassTool.csproj references that one, with its types embedded, instead.
using System.Collections;

namespace mshtml
{
    public interface HTMLDocument
    {
        /// <summary>Every element of the page.</summary>
        IHTMLElementCollection all { get; }

        IHTMLElementCollection getElementsByTagName(string v);
    }

    public interface IHTMLElementCollection : IEnumerable
    {
        /// <summary>The index-th element whose name or id is name; null when there is none.</summary>
        IHTMLElement item(object name, object index);
    }

    public interface IHTMLElement
    {
        string innerHTML { get; set; }

        /// <summary>The attribute's value; null when the element has no such attribute.</summary>
        string getAttribute(string strAttributeName, int lFlags = 0);

        void setAttribute(string strAttributeName, object AttributeValue, int lFlags = 1);

        void click();
    }
}
