/*
 * SOAP client for the Ixnelix web service, built on SoapHttpClientProtocol. Each method passes its
 * arguments, in order, to Invoke under the SOAP action named in its attribute. It returns the
 * first element of the reply, cast to the declared type; a FavData travels as a serialized
 * DataSet. The address comes from configuration when set there, otherwise from a fixed default.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Ixnelix.Remote
{
	/// <summary>
	/// Client of the Ixnelix web service. Its address is the setting
	/// "Ixnelix.Remote.Service" of the client's config file.
	/// </summary>
	[DebuggerStepThrough]
	[DesignerCategory("code")]
	[WebServiceBinding(Name="ServiceSoap", Namespace="http://www.ixnelix.example/")]
	public class Service : SoapHttpClientProtocol
	{
		public Service()
		{
			// AppSettings gives null for a missing key, which selects the default address. An
			// empty value is not null and is used as it stands.
			string urlSetting = System.Configuration.ConfigurationSettings.AppSettings["Ixnelix.Remote.Service"];
			if (urlSetting != null)
			{
				this.Url = urlSetting;
			}
			else
			{
				this.Url = "http://www.ixnelix.example/Service.asmx";
			}
		}

		/// <summary>
		/// In document/literal wrapped style, the arguments travel as child elements named after
		/// the parameters, inside a VerifyUser element in the service namespace. Renaming a
		/// parameter therefore changes the message.
		/// </summary>
		[SoapDocumentMethod("http://www.ixnelix.example/VerifyUser", RequestNamespace="http://www.ixnelix.example/", ResponseNamespace="http://www.ixnelix.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public int VerifyUser(string userName, string password)
		{
			object[] results = this.Invoke("VerifyUser", new object[] {userName, password});
			// The int is a status code; RemoteService casts it to UserStatus.
			return (int)results[0];
		}

		[SoapDocumentMethod("http://www.ixnelix.example/GetChangeSet", RequestNamespace="http://www.ixnelix.example/", ResponseNamespace="http://www.ixnelix.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public FavData GetChangeSet(string userName, string password, int revisionNumber)
		{
			object[] results = this.Invoke("GetChangeSet", new object[] {userName, password, revisionNumber});
			// A reply carrying no result gives null here, which RemoteService.GetChangeSet passes
			// on as null.
			return (FavData)results[0];
		}

		[SoapDocumentMethod("http://www.ixnelix.example/SubmitChangeSet", RequestNamespace="http://www.ixnelix.example/", ResponseNamespace="http://www.ixnelix.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public int SubmitChangeSet(string userName, string password, FavData changeSet)
		{
			// The FavData argument is serialized as a DataSet, that is, its schema followed by its
			// rows, under the changeSet element.
			object[] results = this.Invoke("SubmitChangeSet", new object[] {userName, password, changeSet});
			return (int)results[0];
		}

		[SoapDocumentMethod("http://www.ixnelix.example/RemovePrivates", RequestNamespace="http://www.ixnelix.example/", ResponseNamespace="http://www.ixnelix.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public int RemovePrivates(string userName, string password, FavData privates)
		{
			object[] results = this.Invoke("RemovePrivates", new object[] {userName, password, privates});
			return (int)results[0];
		}

		[SoapDocumentMethod("http://www.ixnelix.example/RemoveRemoteSet", RequestNamespace="http://www.ixnelix.example/", ResponseNamespace="http://www.ixnelix.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public int RemoveRemoteSet(string userName, string password)
		{
			object[] results = this.Invoke("RemoveRemoteSet", new object[] {userName, password});
			return (int)results[0];
		}
	}
}
