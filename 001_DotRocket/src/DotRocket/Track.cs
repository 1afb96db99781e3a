namespace DotRocket
{
    public abstract class Track
    {
        public abstract float GetValue(double row);
    }
}
