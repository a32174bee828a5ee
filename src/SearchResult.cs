namespace GradFlash
{
    /// <summary>
    /// A card found by a search, with the set that holds it.
    /// </summary>
    public class SearchResult
    {
        public CardSet CardSet { get; set; }

        public Card Card { get; set; }
    }
}
