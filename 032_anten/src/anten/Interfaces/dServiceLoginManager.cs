/*
 * Declares a contract with one void method, ync, through which implementers receive a single
 * boolean flag.
 */
namespace anten.Interfaces
{
    public interface dServiceLoginManager
    {
        void ync(bool ute);
    }
}
