/*
 * Collects a message and dongle details, then sends them with Send.
 */
using JetBrains.Annotations;

namespace Pritelio.Mimelix
{
    public interface ITroubleshooter
    {
        string Message { set; get; }
        DongleDetails Dongle { set; get; }
        void Send();
    }
}
