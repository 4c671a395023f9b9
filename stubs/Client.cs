// ERP stand-in (stubs/): the client side of the ERP library, which can't be had here. The session
// (CGlobalsERP), its remote connection, sign-in, the user entity and SystemManage; the remote calls
// go to the in-process server stand-in in AppServer.cs instead of the network.
using System;
using Infinity.SM.Entity;
using Infinity.Shared.C.Globals;
using Infinity.Shared.S;
using Shared.Library;

namespace Infinity.Shared.C.Globals
{
    public class CLoggedTerminal
    {
        public string SiteID;
        public string TerminalNo;
        public string SiteNameMon;
        public string SiteNameEng;
        public bool IsLocked;
        public string CurrentDate;
        public string LastDate;
    }

    public class CRemote
    {
        public string IP;
        public int Port;
        public string Key;
        public int TimeOutSeconds;
        public bool IsLogged;
        internal bool Connected;

        public string Connect(string ip, int port)
        {
            if (string.IsNullOrEmpty(ip) || port <= 0)
                return "Аппликейшн серверийн хаяг буруу байна.";
            IP = ip;
            Port = port;
            Connected = true;
            return "";
        }

        public void Disconnect()
        {
            Connected = false;
            IsLogged = false;
        }

        public CResult Execute(string assembly, string className, string method, string screenID, int access, object[] args, EnumConnectionMode mode)
        {
            if (!Connected || !IsLogged)
                return new CResult((int)ErrorCodes.LOGIN_ERROR, "Сервертэй холбогдоогүй байна.");
            return AppServer.Invoke(assembly + "." + className, method, args);
        }
    }

    public class CGlobalsERP : IDisposable
    {
        public CRemote Remote;
        public EnumConnectionMode ConnectionMode;
        public string AppName;
        public string ProgID;
        public string VersionID;
        public string CompanyID;
        public string UserID;
        public DateTime SystemDate;
        public CLoggedTerminal LoggedTerminal;
        public CSysUser LoggedSysuser;

        public void Init(bool pIsLocal)
        {
            Remote = new CRemote();
            SystemDate = DateTime.Today;
        }

        public void Dispose()
        {
            if (Remote != null) Remote.Disconnect();
        }
    }
}

namespace Infinity.Shared.C.Security
{
    public class CUserAccess
    {
        private readonly CGlobalsERP mGlobals;

        public CUserAccess(CGlobalsERP globals) { mGlobals = globals; }

        public CResult Login(string progID, string cpnyID, string siteID, string terminalNo, DateTime systemDate, string name, string password, EnumConnectionMode mode)
        {
            if (!mGlobals.Remote.Connected)
                return new CResult((int)ErrorCodes.LOGIN_ERROR, "Сервертэй холбогдоогүй байна.");
            return AppServer.Invoke(typeof(AppServer).FullName, "Login", new object[] { mGlobals, siteID, systemDate, name, password });
        }
    }
}

namespace Infinity.SM.C.Admin
{
    public class CSysUserCont
    {
        private readonly CGlobalsERP mGlobals;

        public CSysUserCont(CGlobalsERP globals) { mGlobals = globals; }

        public CResult GetEntity(string userID)
        {
            return mGlobals.Remote.Execute(typeof(AppServer).Namespace, "AppServer", "GetSysUser", "", (int)DataAccess.Table, new object[] { userID }, mGlobals.ConnectionMode);
        }
    }
}

namespace Infinity.SM.Entity
{
    public class CSysUser : Infinity.Shared.Entity.CEntity
    {
        public string UserID;
        public string UserName;
        public string EmpCode;
        public string EmpFName;
        public string EmpLName;
        public string EmpFLName;
        public string CpnyID;
        public string IPAddress;
        public string MACAddress;
    }
}

namespace Infinity.Manager
{
    public static class SystemManage
    {
        public static CGlobalsERP SystemGlobal;

        public static CResult Execute(string assembly, string className, string method, params object[] args)
        {
            if (SystemGlobal == null)
                return new CResult((int)ErrorCodes.LOGIN_ERROR, "Сервертэй холбогдоогүй байна.");
            return SystemGlobal.Remote.Execute(assembly, className, method, "", (int)DataAccess.Table, args, SystemGlobal.ConnectionMode);
        }
    }
}
