/*
 * The first call in a session stores a new GUID as 32 hex digits under DelToken, and later calls
 * in that session return that same string.
 */
using System;
using System.Web.SessionState;

namespace BrideTia.Web
{
    /// <summary>列表页删除链接所带的令牌：每个会话一个随机值，只有带着它的删除请求才执行，别处伪造的链接无效。</summary>
    public static class DeleteToken
    {
        public static string Get(HttpSessionState session)
        {
            if (session["DelToken"] == null) session["DelToken"] = Guid.NewGuid().ToString("N");
            return (string)session["DelToken"];
        }
    }
}
