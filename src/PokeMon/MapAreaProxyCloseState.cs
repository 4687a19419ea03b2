namespace PokeMon
{
    public partial class MapAreaProxy
    {
        /// <summary>
        /// Values of the area's "state" prop; an area without the prop (0) is open, Close shuts it
        /// to interaction.
        /// </summary>
        public enum EnCloseState
        {
            Close = 1,
        }
    }
}
