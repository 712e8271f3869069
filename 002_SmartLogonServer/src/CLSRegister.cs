/*
 * Plain data holder of six public string fields, with no behaviour.
 */
namespace SmartLogonServer
{
    public class CLSRegister
    {
        public string begin;
        public string eva;
        public string end;
        public string pid;             
        public string softid;
        public string ver;
    }
}
