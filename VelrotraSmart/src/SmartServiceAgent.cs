/*
 * Manages one WCF connection for a set of ConnectParams with a usage count. StartSession returns
 * an opened service with a started session, creating, opening and logging in as needed. Each
 * StartSession call must be paired with EndSession, which closes the connection when the count
 * reaches zero. An open connection with no users is replaced once SecondsBeforeReconnect seconds
 * have passed since it was opened, and Close tears everything down regardless of the count.
 */
using System;
using System.ServiceModel;

namespace Velrotra.Smart
{
	public class SmartServiceAgent
	{
		private const int SecondsBeforeReconnect = 60;

		public UserInfo UserInfo
		{
			get { return p_UserInfo; }
		}

		private SmartService p_Service;
		private int p_InSession;
		private DateTime p_ConnectTime;
		private UserInfo p_UserInfo;
		public readonly ConnectParams ConnParams;

		public SmartServiceAgent(ConnectParams cp)
		{
			this.ConnParams = cp;
		}

		/// <summary>
		/// Builds the endpoint address from scheme, server and port, applies the process-wide proxy
		/// settings, and configures a WSHttpBinding.
		/// </summary>
		private SmartService CreateService()
		{
			string proto = ConnParams.UseSSL ? "https" : "http";
			string address = String.Format("{0}://{1}:{2}/Smart.svc", proto, ConnParams.ServerName, ConnParams.ServerPort);
			EndpointAddress ep = new EndpointAddress(address);
			ProxySetter.ActualizeProxySett(ConnParams.ProxySett);
			WSHttpBinding binding = new WSHttpBinding();
			if(ConnParams.UseSSL)
			{
				// using ssl
				binding.Security.Mode = SecurityMode.TransportWithMessageCredential;
				// Over SSL the transport is only encrypted; the user is authenticated in the
				// message by user name and password hash.
				binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
				binding.Security.Message.ClientCredentialType = MessageCredentialType.UserName;
			}
			else
			{
				// no ssl
				binding.Security.Mode = SecurityMode.None;
			}
			binding.ReliableSession.Enabled = true;
			// The reliable session ends after five minutes without traffic.
			binding.ReliableSession.InactivityTimeout = new TimeSpan(0, 5, 0);
			// WCF rejects any received message above 204800 bytes, so every reply, including
			// download chunks, must fit this size.
			binding.MaxReceivedMessageSize = 200 * 1024; // 200KB
			binding.OpenTimeout = new TimeSpan(0, 0, 30);
			binding.ReceiveTimeout = new TimeSpan(0, 5, 0);
			binding.SendTimeout = new TimeSpan(0, 5, 0);
			// The proxy installed by ProxySetter is used unless the settings choose none.
			binding.UseDefaultWebProxy = ConnParams.ProxySett.Type != ProxyType.None;
			SmartService service = new SmartService(binding, ep);
			service.ClientCredentials.UserName.UserName = ConnParams.Login;
			service.ClientCredentials.UserName.Password = ConnParams.PwdHash;
			return service;
		}

		/// <summary>
		/// Гарантирует, что на клиенте создана и открыта сессия, а также по необходимости происходит переподключение.
		/// </summary>
		public ISmart StartSession()
		{
			// A channel in any state other than Opened, such as Faulted, cannot be reused, so it
			// is aborted.
			if(p_Service != null && p_Service.State != CommunicationState.Opened)
			{
				// защита от плохого состояния канала связи
				p_Service.Abort();
				p_Service = null;
			}
			// Checked only while nobody is using the connection. More than 60 seconds after
			// connecting, the session is ended and the service is dropped; if ending fails, the
			// channel is aborted.
			if(p_Service != null && p_InSession == 0 && p_Service.State == CommunicationState.Opened)
			{
				// проверяем, не пора ли переподключиться
				if((DateTime.Now - p_ConnectTime).TotalSeconds > SecondsBeforeReconnect)
				{
					// да, реконнект
					try
					{
						p_Service.EndSession();
						p_Service.Close();
					}
					catch
					{
						p_Service.Abort();
					}
					p_Service = null;
				}
			}
			if(p_Service == null)
			{
				p_Service = CreateService();
				// A new service starts with no users.
				p_InSession = 0;
			}
			if(p_Service.State != CommunicationState.Opened)
			{
				p_Service.Open();
				p_ConnectTime = DateTime.Now;
				// UserInfo is refreshed from InitSession on every new connection.
				p_UserInfo = p_Service.InitSession(ConnParams.Login, ConnParams.PwdHash);
			}
			p_InSession++;
			return p_Service;
		}

		public void EndSession()
		{
			// Calls without a matching StartSession, or on a channel that is not open, are
			// ignored.
			if(p_Service != null && p_Service.State == CommunicationState.Opened && p_InSession > 0)
			{
				p_InSession--;
				if(p_InSession == 0)
				{
					p_Service.EndSession();
					p_Service.Close();
					p_Service = null;
				}
			}
		}

		/// <summary>
		/// Закрывает сессию связи с сервером и освобождает ресурсы
		/// </summary>
		public void Close()
		{
			if(p_Service != null)
			{
				if(p_Service.State == CommunicationState.Opened)
				{
					// пытаемся закрыть канал связи нормально
					try
					{
						p_Service.EndSession();
						p_Service.Close();
					}
					catch
					{
						// закрыть не удалось, прерываем канал
						p_Service.Abort();
					}
				}
				else
				{
					// канал не открыт, что-то тут не так - прибиваем
					p_Service.Abort();
				}
				p_Service = null;
				p_InSession = 0;
			}
		}
	}
}
