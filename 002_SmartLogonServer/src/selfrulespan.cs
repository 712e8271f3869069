/*
 * JSON shape of one span on the day timeline. Start and end are millisecond timestamps produced by
 * DBSvr.DBConn.timestampwithms, and the display name is wrapped in a quoted div.
 */
namespace SmartLogonServer
{
#region 必要的名域导入
    using System;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Json;
#endregion
   


    [DataContract()]
    /// <summary>
    /// 自定义规则类 用于json
    /// </summary>
    public struct selfrulespan 
    {
        [DataMember(Name = "id")]
        public int id;
        [DataMember(Name = "name")]
        public string name;
        [DataMember(Name = "sectionID")]
        public int sectionID;
        [DataMember(Name = "start")]
        public UInt64 start;
        [DataMember(Name = "end")]
        public UInt64 end;
        [DataMember(Name = "classes")]
        public string classes;

        public selfrulespan(int ID, string Start, string End,string title = "已预约")
        {
            id = ID;
            // The single quotes are part of the string, so title X becomes '<div>X</div>' with the
            // quotes included.
            name =string .Format( "'<div>{0}</div>'",title);
            sectionID = 1;
            classes = "item-status-three";
            start = DBSvr.DBConn.timestampwithms(Start);
            end = DBSvr.DBConn.timestampwithms(End);
        }

        public selfrulespan(string Start)
        {
            id = 0;
            name = string.Format("'<div>{0}</div>'", "我的预约");
            sectionID = 1;
            classes = "item-status-none";
            start = DBSvr.DBConn.timestampwithms(Start);
            // A suggested span is fixed at 30 minutes, ending 30*60*1000 = 1,800,000 ms after
            // start.
            end = start+ 30*60*1000;
        }

        public selfrulespan(UInt64 Start)
        {
            id = 0;
            name = string.Format("'<div>{0}</div>'", "我的预约");
            sectionID = 1;
            classes = "item-status-none";
            start = Start;
            end = start + 30 * 60 * 1000;
        }
    }
   
}
