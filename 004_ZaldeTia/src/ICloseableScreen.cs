/*
 * A screen with an asynchronous yes-or-no step to prepare before it is closed.
 */
using System.Threading.Tasks;

namespace ZaldeTia
{
    public interface ICloseableScreen : IScreen
    {
        Task<bool> PrepareCloseAsync();
        void CloseScreen();
    }
}
