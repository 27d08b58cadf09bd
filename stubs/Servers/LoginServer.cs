// Stand-in for the game's servers: the login ("openid") HTTP server (reference/protocol.md 2), with
// the accounts in State.Accounts. Signatures are not checked. The error codes are those the client
// tells apart (UILogin, UISetUp).
using System;
using System.Collections.Generic;

namespace Servers
{
    public sealed class LoginServer : HttpServer
    {
        public const int OK = 1;
        public const int ILLEGAL = -6000101;        // "illegal characters"
        public const int WRONG_PASSWORD = -6501202;
        public const int NO_SUCH_USER = -6502003;
        public const int NAME_TAKEN = -6502004;

        public LoginServer(ServerHost host) : base(host, "login") { }

        protected override Dictionary<string, object> Handle(string endpoint, Dictionary<string, string> query)
        {
            string user = Arg(query, "user");
            string pwd = Arg(query, "pwd");
            Dictionary<string, object> r = new Dictionary<string, object>();
            switch (endpoint)
            {
                case "openid_regist":
                    if (user.Length == 0 || pwd.Length == 0)
                        return Code(r, ILLEGAL);
                    if (State.Accounts.ContainsKey(user))
                        return Code(r, NAME_TAKEN);
                    State.Accounts[user] = pwd;
                    ServerHost.Log("login: registered " + user);
                    r["return_code"] = OK;
                    r["user"] = user;
                    return r;
                case "openid_login":
                    if (!State.Accounts.ContainsKey(user))
                        return Code(r, NO_SUCH_USER);
                    if (State.Accounts[user] != pwd)
                        return Code(r, WRONG_PASSWORD);
                    r["return_code"] = OK;
                    r["user"] = user;
                    r["sessionkey"] = Guid.NewGuid().ToString("N");
                    return r;
                case "openid_modify_pwd":
                    // user is the player's GUID, which for "Alrelix" players is the account name.
                    string newPwd = Arg(query, "newpwd");
                    if (!State.Accounts.ContainsKey(user))
                        return Code(r, NO_SUCH_USER);
                    if (State.Accounts[user] != pwd)
                        return Code(r, WRONG_PASSWORD);
                    if (newPwd.Length == 0)
                        return Code(r, ILLEGAL);
                    State.Accounts[user] = newPwd;
                    return Code(r, OK);
            }
            return null;
        }

        private static Dictionary<string, object> Code(Dictionary<string, object> r, int code)
        {
            r["return_code"] = code;
            return r;
        }
    }
}
