namespace PriroRel.Interfaces
{
    /// <summary>
    /// Esegue la chiusura dell'applicazione
    /// </summary>
    public interface ICloseApp
    {
        /// <summary>
        /// Closing the app is done by each platform's own implementation.
        /// </summary>
        void ChiudiApp();
    }
}
