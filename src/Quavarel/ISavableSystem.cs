namespace Quavarel
{
    /// <summary>
    /// A system the serialization manager writes into and reads back from the save.
    /// </summary>
    public interface ISavableSystem
    {
        void Save(KoSavingContext context);

        /// <summary>
        /// A failure is reported through context.loadResult.
        /// </summary>
        void Load(KoLoadingContext context);
    }
}
