/*
 * JSON shape of one rule time slot, with field names fixed by the DataMember attributes.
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
    public struct rulespan
    {
        [DataMember(Name = "starttime")]
        public string starttime;
        [DataMember(Name = "endtime")]
        public string endtime;
        [DataMember(Name = "showtime")]
        public string showtime;
        [DataMember(Name = "data_id")]
        public int data_id;
        [DataMember(Name = "data_index")]
        public int data_index;
        [DataMember(Name = "status")]
        public int status;

        /// <summary>
        /// id and spanindex go through Convert.ToInt32, and showtime joins start and end with a
        /// hyphen, e.g. '08:00' and '09:00' give '08:00-09:00'.
        /// </summary>
        public rulespan(object id, object spanindex, string start, string end,int st)
        {
            data_id = Convert.ToInt32(id);
            data_index = Convert.ToInt32(spanindex);
            starttime = start;
            endtime = end;
            showtime = starttime + "-" + endtime;
            status = st;
        }
    }
   
}
