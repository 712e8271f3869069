/*
 * 数据层：受管计算机经 TranferDataSvr / GetCardAD 的通讯，及 HttpBaseForNet 接口用到的用户组
 */
using System;
using System.Data;
using System.IO;
using Newtonsoft.Json;

namespace DBSvr
{
    public static partial class DBConn
    {
        /// <summary>
        /// 受管计算机登记自己：没有时新增（计算机组为 groupID），已有时更新名称、Windows 用户、域和密码
        /// </summary>
        public static bool Computer_Add(string computerid, string pcGroup, string computerName, string winUser, string pcDomain, string pcPwd, string groupID)
        {
            // Scalar returns null when no row exists, which is how a new computer is detected.
            if (Scalar("select 1 from Computer where ComputerID=@p0", computerid) == null)
            {
                // groupID passes through ToInt, so a non-numeric value gives group 0.
                return Computer_AddNew(computerid, pcDomain, pcGroup, computerName, winUser, pcPwd, "", "", ToInt(groupID), "");
            }
            // An existing computer keeps its PCGroupID; only Computer_UpdatePCGroup changes it.
            return Done("update Computer set PCDomain=@p1, ComputerGroup=@p2, ComputerName=@p3, ComputerUserName=@p4, ComputerUserPwd=@p5 where ComputerID=@p0",
                computerid, pcDomain, pcGroup, computerName, winUser, pcPwd);
        }

        public static bool Computer_UpdatePCGroup(string computerid, string groupid)
        {
            return Done("update Computer set PCGroupID=@p1 where ComputerID=@p0", computerid, ToInt(groupid));
        }

        public static int GetpcGroupID(string computerid)
        {
            // A missing row (null from Scalar) becomes 0 before the conversion.
            return Convert.ToInt32(Scalar("select PCGroupID from Computer where ComputerID=@p0", computerid) ?? 0);
        }

        /// <summary>
        /// 全部计算机组：[{"ID":1,"PCGroupName":"..."}, ...]
        /// </summary>
        public static string GetPCGroupJSON()
        {
            // Json.NET writes a DataTable as an array with one object per row, keyed by column
            // name.
            return JsonConvert.SerializeObject(Query("select ID, PCGroupName from PCGroup order by GroupOrder, ID"));
        }

        public static bool GetComputerLockInfo(string computerid, out int outoftime, out int outofcard, out string img, out string text1, out string text2, out string showedit)
        {
            DataTable dt = Query("select OutOfTime, OutOfCard, LogonUIImage, LogonUIText1, LogonUIText2, LogonUIShowEdit from Computer where ComputerID=@p0", computerid);
            // With no row, the two numbers are 0, the strings are "", and the result is false.
            bool found = dt.Rows.Count > 0;
            outoftime = found ? Convert.ToInt32(dt.Rows[0]["OutOfTime"]) : 0;
            outofcard = found ? Convert.ToInt32(dt.Rows[0]["OutOfCard"]) : 0;
            img = found ? Convert.ToString(dt.Rows[0]["LogonUIImage"]) : "";
            text1 = found ? Convert.ToString(dt.Rows[0]["LogonUIText1"]) : "";
            text2 = found ? Convert.ToString(dt.Rows[0]["LogonUIText2"]) : "";
            showedit = found ? Convert.ToString(dt.Rows[0]["LogonUIShowEdit"]) : "";
            return found;
        }

        /// <summary>
        /// 计算机上的卡号（逗号分隔）：changed 为 false 时除待删除外的全部，为 true 时只有待下发的
        /// </summary>
        public static string ComputerCard_GetCardList(string computerid, bool changed)
        {
            // changed=true returns only state 0 (pending). changed=false returns states 0 and 1,
            // that is, every card except those pending deletion.
            return CardList("select CardNo from ComputerCard where ComputerID=@p0 and " + (changed ? "TransStatus=0" : "TransStatus<>2") + " order by CardNo", computerid);
        }

        public static string ComputerCard_GetCardListForDel(string computerid)
        {
            // Returns the cards the computer should remove. Each one is then confirmed through
            // ComputerCard_Del.
            return CardList("select CardNo from ComputerCard where ComputerID=@p0 and TransStatus=2 order by CardNo", computerid);
        }

        static string CardList(string sql, string computerid)
        {
            DataTable dt = Query(sql, computerid);
            string[] cards = new string[dt.Rows.Count];
            for (int i = 0; i < cards.Length; i++)
            {
                cards[i] = Convert.ToString(dt.Rows[i]["CardNo"]);
            }
            // No rows gives "". Cards A and B give "A,B".
            return string.Join(",", cards);
        }

        /// <summary>
        /// 一张卡在该计算机上的配置（CardConfig，CardMem 的 base64）及持卡人
        /// </summary>
        public static string ComputerCard_GetOneCardInfomation(string computerid, string cardno, out string cardholder)
        {
            // When the card is not on the computer, both the config and the holder are "".
            DataTable dt = Query("select cc.CardConfig, c.CardHolderName from ComputerCard cc left join Card c on c.CardNo=cc.CardNo where cc.ComputerID=@p0 and cc.CardNo=@p1", computerid, cardno);
            cardholder = dt.Rows.Count > 0 ? Convert.ToString(dt.Rows[0]["CardHolderName"]) : "";
            return dt.Rows.Count > 0 ? Convert.ToString(dt.Rows[0]["CardConfig"]) : "";
        }

        /// <summary>
        /// 计算机已收到待下发的卡
        /// </summary>
        public static bool ComputerCard_TransferOK(string computerid, string cardno)
        {
            // The TransStatus=0 guard means a late acknowledgement cannot turn a row at 2 back
            // into 1. A repeated acknowledgement returns false.
            return Done("update ComputerCard set TransStatus=1 where ComputerID=@p0 and CardNo=@p1 and TransStatus=0", computerid, cardno);
        }

        /// <summary>
        /// 计算机已删掉待删除的卡
        /// </summary>
        public static bool ComputerCard_Del(string computerid, string cardno)
        {
            // Only rows at 2 are removed, so a row leaves the table only after its computer
            // confirms the deletion.
            return Done("delete from ComputerCard where ComputerID=@p0 and CardNo=@p1 and TransStatus=2", computerid, cardno);
        }

        /// <summary>
        /// 卡的 AD 帐号（OtherName、OtherPwd）
        /// </summary>
        public static bool GetCard_AdAccess(string cardno, out string user, out string pwd)
        {
            return GetCardLogonInfo(cardno, out user, out pwd);
        }

        /// <summary>
        /// 改卡的 AD 帐号，记下改密码的时间（PwdTime）
        /// </summary>
        public static bool UpdateCard_AdAccess(string cardno, string user, string pwd)
        {
            // PwdTime is set on every call, even if the password is unchanged.
            // GetCardLogonInfo(cardno, out lastTime) reads it back.
            return Done("update Card set OtherName=@p1, OtherPwd=@p2, PwdTime=datetime('now','localtime') where CardNo=@p0", cardno, user, pwd);
        }

        public static bool GetUserGroup(string username, out string groupname)
        {
            // groupname is null when the user is unknown or the user's GroupName is NULL.
            groupname = (string)Scalar("select GroupName from Admin where UserName=@p0", username);
            return groupname != null;
        }

        /// <summary>
        /// 卡的 AD 密码上次改动的时间（没改过时为空）
        /// </summary>
        public static bool GetCardLogonInfo(string cardno, out string lastTime)
        {
            DataTable dt = Query("select PwdTime from Card where CardNo=@p0", cardno);
            // A card whose PwdTime is NULL gives "" but still returns true.
            lastTime = dt.Rows.Count > 0 ? Convert.ToString(dt.Rows[0]["PwdTime"]) : "";
            return dt.Rows.Count > 0;
        }
    }
}
