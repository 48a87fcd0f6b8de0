/*
 * Supplies local time through an interface, so GatewayWebAuthentication can take a fixed clock for
 * ticket and cookie times.
 */
using System;

namespace TORROTO.CommonLibrary.Model
{
    public interface ISystemClock
    {
        DateTime Now { get; }
        DateTime Today { get; }
    }

    public class SystemClock : ISystemClock
    {
        public DateTime Now
        {
            get { return DateTime.Now; }
        }

        public DateTime Today
        {
            get { return DateTime.Today; }
        }
    }
}
