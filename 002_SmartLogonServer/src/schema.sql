-- 智能卡登录网站的数据库（SQLite）。网站启动时若数据库文件不存在，按本文件新建。

-- 系统参数（键值）
CREATE TABLE SysParam (ParamKey TEXT PRIMARY KEY, ParamValue TEXT);

-- 管理员；新装的 admin 密码为 admin
CREATE TABLE Admin (UserName TEXT PRIMARY KEY COLLATE NOCASE, UserPwd TEXT NOT NULL, GroupName TEXT NOT NULL DEFAULT '10000A');
INSERT INTO Admin (UserName, UserPwd, GroupName) VALUES ('admin', 'admin', '10000A');

-- 卡组
CREATE TABLE CardGroup (ID INTEGER PRIMARY KEY AUTOINCREMENT, CardGroupName TEXT NOT NULL UNIQUE, GroupMemo TEXT, GroupOrder INTEGER DEFAULT 100,
  GroupName TEXT, UserName TEXT);

-- 卡；持卡人以卡号登录，密码 CardPwd（新卡为卡号）；OtherName/OtherPwd 为卡的 AD 帐号，PwdTime 为其密码上次改动的时间
CREATE TABLE Card (CardNo TEXT PRIMARY KEY, CardHolderName TEXT, CardHolderPhone TEXT, CardHolderID TEXT, CardHolderAddr TEXT,
  CardGroupID INTEGER DEFAULT 0, OtherName TEXT, OtherPwd TEXT, CardPwd TEXT, GroupName TEXT, UserName TEXT, CreateTime TEXT,
  PwdTime TEXT);

-- 计算机组
CREATE TABLE PCGroup (ID INTEGER PRIMARY KEY AUTOINCREMENT, PCGroupName TEXT NOT NULL UNIQUE, GroupMemo TEXT, GroupOrder INTEGER DEFAULT 100,
  GroupName TEXT, UserName TEXT);

-- 受管计算机
CREATE TABLE Computer (ComputerID TEXT PRIMARY KEY, PCDomain TEXT, ComputerGroup TEXT, ComputerName TEXT, ComputerUserName TEXT,
  ComputerUserPwd TEXT, ComputerDomain TEXT, ComputerMemo TEXT, PCGroupID INTEGER DEFAULT 0, UserName TEXT,
  OutOfTime INTEGER DEFAULT 0, OutOfCard INTEGER DEFAULT 0, LogonUIImage TEXT, LogonUIText1 TEXT, LogonUIText2 TEXT, LogonUIShowEdit INTEGER DEFAULT 0,
  RuleID INTEGER DEFAULT 0, RuleDays INTEGER DEFAULT 0, NeedCheck INTEGER DEFAULT 0, CodeLogon INTEGER DEFAULT 0, BookStatus INTEGER DEFAULT 0,
  CreateTime TEXT);

-- 计算机上的卡：TransStatus 0 待下发，1 已下发，2 待删除
CREATE TABLE ComputerCard (ComputerID TEXT NOT NULL, CardNo TEXT NOT NULL, AccessMode TEXT DEFAULT '0', CardValid TEXT,
  Time11a TEXT, Time11b TEXT, Time12a TEXT, Time12b TEXT, Time21a TEXT, Time21b TEXT, Time22a TEXT, Time22b TEXT,
  Time31a TEXT, Time31b TEXT, Time32a TEXT, Time32b TEXT, Time41a TEXT, Time41b TEXT, Time42a TEXT, Time42b TEXT,
  Time51a TEXT, Time51b TEXT, Time52a TEXT, Time52b TEXT, Time61a TEXT, Time61b TEXT, Time62a TEXT, Time62b TEXT,
  Time71a TEXT, Time71b TEXT, Time72a TEXT, Time72b TEXT, CardConfig TEXT, TransStatus INTEGER DEFAULT 0, UserName TEXT, UpdateTime TEXT,
  PRIMARY KEY (ComputerID, CardNo));

-- 登录记录（受管计算机经 TranferDataSvr 的 uprow 上传）
CREATE TABLE Record (ID INTEGER PRIMARY KEY AUTOINCREMENT, CardNo TEXT, CardHolderName TEXT, ComputerID TEXT, ComputerName TEXT,
  ComputerWinUser TEXT, ComputerDomain TEXT, LogonTime TEXT, LogoutTime TEXT, TotalTime INTEGER DEFAULT 0, LogonResult TEXT,
  ActionType TEXT, PCGroupID TEXT);

-- 新闻：网页新闻（PushTop 1 为置顶）、客户端新闻，及客户端新闻发往的计算机
CREATE TABLE WebNews (ID INTEGER PRIMARY KEY AUTOINCREMENT, Title TEXT, Content TEXT, UserName TEXT, CreateTime TEXT, PushTop INTEGER DEFAULT 0);
CREATE TABLE ClientNews (ID INTEGER PRIMARY KEY AUTOINCREMENT, Title TEXT, Content TEXT, UserName TEXT, CreateTime TEXT);
CREATE TABLE NewsComputer (NewsID INTEGER NOT NULL, ComputerID TEXT NOT NULL, PRIMARY KEY (NewsID, ComputerID));

-- 计算机绑定：主机一行（MainID 为空），副机一行（MainID 为主机）；一台计算机只在一处
CREATE TABLE ComputerBand (ComputerID TEXT PRIMARY KEY, MainID TEXT NOT NULL DEFAULT '');

-- 授权参数（pid、key、des、begin、end、eva、sta、setup），与 SysParam 分开，系统参数页改不到；
-- 新装在建库（首次启动）时得到 pid 与 DES 密钥 key，并从当天起试用 30 天
CREATE TABLE Register (ParamKey TEXT PRIMARY KEY, ParamValue TEXT);
INSERT INTO Register (ParamKey, ParamValue) VALUES ('pid', lower(hex(randomblob(16)))), ('key', upper(hex(randomblob(4)))), ('des', ''),
  ('setup', date('now','localtime')), ('begin', date('now','localtime')), ('end', date('now','localtime','+30 days')), ('eva', '1'), ('sta', '0');

-- 预约规则与预约
-- 预约规则：SelectMode 预约方式，Span 时段长（分钟），StartTime/EndTime 每天的起止时间（HH:mm）；Sat/Sun 为 1 时周六/周日不可预约；
-- ExceptDates 不可预约的日期，WhiteDates 仍可预约的日期（yyyy-MM-dd，逗号分隔）；ShareStart/ShareEnd 共享（可预约）的日期段，空为不限
CREATE TABLE BookingRule (ID INTEGER PRIMARY KEY AUTOINCREMENT, RuleName TEXT NOT NULL, SelectMode TEXT, Span TEXT, StartTime TEXT, EndTime TEXT,
  Sat INTEGER DEFAULT 0, Sun INTEGER DEFAULT 0, ExceptDates TEXT DEFAULT '', WhiteDates TEXT DEFAULT '', ShareStart TEXT DEFAULT '', ShareEnd TEXT DEFAULT '');
-- 规则的时段：RuleStat 0 可预约，1 独占（只由管理员预约）
CREATE TABLE RuleSpan (RuleID INTEGER NOT NULL, RuleIndex INTEGER NOT NULL, RuleStart TEXT, RuleEnd TEXT, RuleStat INTEGER DEFAULT 0, PRIMARY KEY (RuleID, RuleIndex));
-- 预约：Status 0 待审核，1 已预约，2 已取消，3 未通过；StartTime/EndTime 为 yyyy-MM-dd HH:mm
CREATE TABLE Booking (ID INTEGER PRIMARY KEY AUTOINCREMENT, CardNo TEXT, ComputerID TEXT, BookingDate TEXT, TimespanID INTEGER, TimeSpanIndex INTEGER,
  StartTime TEXT, EndTime TEXT, Status INTEGER, BookingCode TEXT, UserName TEXT, CheckUser TEXT, CreateTime TEXT);
