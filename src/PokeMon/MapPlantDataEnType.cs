namespace PokeMon
{
    public partial class MapPlantData
    {
        /// <summary>
        /// What a plot's seed p says it needs: Plant (0) is a plot with nothing sown, waiting for a
        /// seed.
        /// </summary>
        public enum EnType
        {
            Plant = 0,
        }
    }
}
