/*
 * Gives each scene a Disposer to register resources in, and disposing the scene disposes all of
 * them.
 */
namespace Jolt
{
    public class SceneBase : System.IDisposable
    {
        public Disposer Disposer { get; private set; }

        public SceneBase()
        {
            Disposer = new Disposer();
        }

        public virtual void Dispose()
        {
            Disposer.DisposeAll();
        }
    }
}
