namespace XiaWorld
{
    /// <summary>What the world renders each frame (things): Render(dt) updates its view.</summary>
    public interface IRenderAble
    {
        void Render(float dt);
    }
}
