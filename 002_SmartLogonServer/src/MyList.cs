/*
 * Generic pair of a total and a rows value, both public fields filled once by the constructor.
 */
namespace SmartLogonServer
{
    /// <summary>
    /// 分页列表的应答：全部行数和当前页的行
    /// </summary>
    public class MyList<T1, T2>
    {
        public T1 total;
        public T2 rows;
        public MyList(T1 total, T2 rows)
        {
            this.total = total;
            this.rows = rows;
        }
    }
}
