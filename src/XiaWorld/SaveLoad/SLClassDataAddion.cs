namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// Base of the classes that save through a helper record. ClassHelperConverter writes the
    /// object's own JSON members, then the record that GetSaveData gives; on reading it builds the
    /// object, sets its members and hands the record back through LoadSaveData.
    /// </summary>
    public abstract class SLClassDataAddion<T>
    {
        public abstract T GetSaveData();

        public abstract void LoadSaveData(T data);
    }
}
