/*
 * Lets the dispatcher read a handler's numeric id without knowing its type.
 */
namespace AlreNor.Services.DevTools.Event 
{
    public interface IHandler
    {
        int GetId();
    }
}
