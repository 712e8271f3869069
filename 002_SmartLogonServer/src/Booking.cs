/*
 * Plain data holder for one booking record, with every field, including times and status, kept as
 * a public string, and with no validation or behaviour.
 */
namespace SmartLogonServer
{
    using System.Runtime.Serialization.Json;

    public class Booking
    {
        public string ID;
        public string CardNo;
        public string HolderName;
        public string ComputerID;
        public string TimespanID;
        public string TimeSpanindex;
        public string StartTime;
        public string EndTime;
        public string Status;
        public string BookingCode;
        public string NetStatus;
        public string CardInfo;
        
    }
}
