// Stand-in for the product's hidden-string table (namespace h, class av): the original decodes
// numbered strings from an embedded table. This one decodes nothing and holds no text of the
// product; it returns one placeholder for every number, so two calls that name the same thing
// (an element written in one place and selected in another) still agree.
// The names are the product's own (lower case), so the compiler's advice about them is off.
#pragma warning disable CS8981
namespace h
{
    public static class av
    {
        /// <summary>The placeholder: a valid XML name and XPath step.</summary>
        internal const string Placeholder = "Hidden";

        public static string arg(int n)
        {
            return Placeholder;
        }
    }
}
