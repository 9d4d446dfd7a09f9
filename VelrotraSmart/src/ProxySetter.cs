/*
 * Applies proxy settings process-wide by replacing WebRequest.DefaultWebProxy, and does nothing
 * when the settings equal the last ones applied.
 */
using System;
using System.Net;

namespace Velrotra.Smart
{
	internal class ProxySetter
	{
		private static object p_IEProxyLock = new object();
		private static IWebProxy p_IEProxy;
		private static ProxySettings p_Current = new ProxySettings(false);

		public static void ActualizeProxySett(ProxySettings sett)
		{
			// The system default proxy is captured once, under double-checked locking, before any
			// change, so the IE type can restore it later.
			if(p_IEProxy == null)
			{
				lock(p_IEProxyLock)
				{
					if(p_IEProxy == null)
					{
						p_IEProxy = WebRequest.DefaultWebProxy;
						p_IEProxy.Credentials = CredentialCache.DefaultCredentials;
					}
				}
			}
			if(p_Current.Equals(sett))
				return;
			switch(sett.Type)
			{
				case ProxyType.None:
					WebRequest.DefaultWebProxy = null;
					break;
				case ProxyType.IE:
					WebRequest.DefaultWebProxy = p_IEProxy;
					break;
				case ProxyType.Custom:
					WebProxy webProxy = new WebProxy(String.Format("http://{0}:{1}", sett.Address, sett.Port));
					// With both login and password empty, the current user's default credentials
					// are used.
					if(sett.Login == "" && sett.Password == "")
						webProxy.Credentials = CredentialCache.DefaultCredentials;
					else
						webProxy.Credentials = new NetworkCredential(sett.Login, sett.Password);
					WebRequest.DefaultWebProxy = webProxy;
					break;
			}
			p_Current = sett;
		}
	}
}
