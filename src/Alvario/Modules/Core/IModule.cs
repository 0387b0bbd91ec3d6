/*
 * Declares a module's lifecycle hooks: registration, game initialization and disposal.
 */
namespace Alvario.Modules.Core
{
    public interface IModule
    {
        void OnRegister();

        void OnGameInitialized();

        void Dispose();
    }
}
