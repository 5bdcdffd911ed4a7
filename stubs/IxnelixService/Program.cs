// STAND-IN for the Ixnelix web service (the maker's server, which cannot be had here).
// A small SOAP 1.1 document/literal server on HttpListener, namespace http://www.ixnelix.example/,
// answering VerifyUser, GetChangeSet, SubmitChangeSet, RemovePrivates and RemoveRemoteSet with a
// real per-user store and revision counter, kept in memory. GET /?user=NAME shows a user's store.
// Usage: mono IxnelixService.exe [http://127.0.0.1:8650/]
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

class IxnelixService
{
	const string Ns = "http://www.ixnelix.example/";
	const int Deleted = 666;

	class User
	{
		public string Password;
		public int Revision;
		public DataSet Store = NewSet(true);
	}

	static readonly Dictionary<string, User> users = new Dictionary<string, User>();

	static void Main(string[] args)
	{
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(args.Length > 0 ? args[0] : "http://127.0.0.1:8650/");
		listener.Start();
		Console.WriteLine("Ixnelix web service stand-in listening on " + string.Join(" ", listener.Prefixes));
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			try
			{
				Answer(context);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				context.Response.StatusCode = 500;
			}
			context.Response.Close();
		}
	}

	static DataSet NewSet(bool withRevision)
	{
		DataSet set = new DataSet("FavData");
		set.Namespace = "http://www.ixnelix.example/FavData.xsd";
		DataTable fav = set.Tables.Add("Favorite");
		foreach (string c in new[] { "Directory", "FavName", "Url", "UrlData" })
			fav.Columns.Add(c, typeof(string));
		fav.Columns.Add("SaveDate", typeof(DateTime));
		fav.Columns.Add("Status", typeof(int));
		DataTable dir = set.Tables.Add("Directory");
		dir.Columns.Add("Directory", typeof(string));
		dir.Columns.Add("DirName", typeof(string));
		dir.Columns.Add("SaveDate", typeof(DateTime));
		dir.Columns.Add("Status", typeof(int));
		foreach (DataTable t in set.Tables)
		{
			if (withRevision)
				t.Columns.Add("Revision", typeof(int));
			t.PrimaryKey = new[] { t.Columns[0], t.Columns[1] };
		}
		return set;
	}

	static void Answer(HttpListenerContext context)
	{
		if (context.Request.HttpMethod == "GET")
		{
			string name = context.Request.QueryString["user"] ?? "";
			User shown;
			Write(context, "text/xml", users.TryGetValue(name, out shown)
				? "<User revision=\"" + shown.Revision + "\">" + shown.Store.GetXml() + "</User>" : "<User />");
			return;
		}
		XmlDocument request = new XmlDocument();
		request.Load(context.Request.InputStream);
		XmlNamespaceManager nsm = new XmlNamespaceManager(request.NameTable);
		nsm.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
		XmlElement call = (XmlElement)request.SelectSingleNode("/soap:Envelope/soap:Body/*", nsm);
		string method = call.LocalName;
		User user = Login(Text(call, "userName"), Text(call, "password"));
		string result;
		switch (method)
		{
			case "VerifyUser":
				result = user == null ? "0" : user.Revision > 0 ? "1" : "2";
				break;
			case "GetChangeSet":
				result = user == null ? null : ChangeSet(user, int.Parse(Text(call, "revisionNumber")));
				break;
			case "SubmitChangeSet":
				result = user == null ? "-1" : Submit(user, ReadSet(call, "changeSet")).ToString();
				break;
			case "RemovePrivates":
				result = user == null ? "-1" : RemovePrivates(user, ReadSet(call, "privates"));
				break;
			case "RemoveRemoteSet":
				if (user != null)
					user.Store.Clear();
				result = user == null ? "-1" : "0";
				break;
			default:
				context.Response.StatusCode = 500;
				return;
		}
		Console.WriteLine(method + " " + Text(call, "userName") + " -> " + (result == null ? "null" : result.Length > 40 ? "set" : result));
		Write(context, "text/xml; charset=utf-8",
			"<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
			+ "<" + method + "Response xmlns=\"" + Ns + "\">"
			+ (result == null ? "" : "<" + method + "Result>" + result + "</" + method + "Result>")
			+ "</" + method + "Response></soap:Body></soap:Envelope>");
	}

	static void Write(HttpListenerContext context, string type, string body)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(body);
		context.Response.ContentType = type;
		context.Response.ContentLength64 = bytes.Length;
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
	}

	static string Text(XmlElement call, string name)
	{
		foreach (XmlNode node in call.ChildNodes)
			if (node.LocalName == name)
				return node.InnerText;
		return "";
	}

	// An unknown name is registered with the password it first comes with.
	static User Login(string name, string password)
	{
		if (name == "")
			return null;
		User user;
		if (!users.TryGetValue(name, out user))
		{
			user = new User { Password = password };
			users[name] = user;
		}
		return user.Password == password ? user : null;
	}

	// A FavData parameter: an inline schema followed by a diffgram.
	static DataSet ReadSet(XmlElement call, string name)
	{
		DataSet set = NewSet(false);
		foreach (XmlNode node in call.ChildNodes)
			if (node.LocalName == name)
				foreach (XmlNode part in node.ChildNodes)
					if (part.LocalName == "diffgram")
						set.ReadXml(new XmlNodeReader(part), XmlReadMode.DiffGram);
		return set;
	}

	static int Submit(User user, DataSet changes)
	{
		user.Revision++;
		foreach (DataTable table in changes.Tables)
		{
			DataTable store = user.Store.Tables[table.TableName];
			foreach (DataRow row in table.Rows)
			{
				DataRow stored = store.Rows.Find(new[] { row[0], row[1] });
				bool added = stored == null;
				if (added)
					stored = store.NewRow();
				foreach (DataColumn column in table.Columns)
					stored[column.ColumnName] = row[column];
				stored["Revision"] = user.Revision;
				if (added)
					store.Rows.Add(stored);
			}
		}
		user.Store.AcceptChanges();
		return user.Revision;
	}

	static string ChangeSet(User user, int revision)
	{
		DataSet set = NewSet(false);
		foreach (DataTable store in user.Store.Tables)
			foreach (DataRow row in store.Rows)
				if ((int)row["Revision"] > revision)
				{
					DataRow copy = set.Tables[store.TableName].NewRow();
					foreach (DataColumn column in set.Tables[store.TableName].Columns)
						copy[column] = row[column.ColumnName];
					set.Tables[store.TableName].Rows.Add(copy);
				}
		set.AcceptChanges();
		XmlWriterSettings settings = new XmlWriterSettings { OmitXmlDeclaration = true };
		StringWriter schema = new StringWriter(), diffgram = new StringWriter();
		using (XmlWriter writer = XmlWriter.Create(schema, settings))
			set.WriteXmlSchema(writer);
		using (XmlWriter writer = XmlWriter.Create(diffgram, settings))
			set.WriteXml(writer, XmlWriteMode.DiffGram);
		return schema.ToString() + diffgram.ToString();
	}

	static string RemovePrivates(User user, DataSet privates)
	{
		foreach (DataTable table in privates.Tables)
			foreach (DataRow row in table.Rows)
			{
				DataRow stored = user.Store.Tables[table.TableName].Rows.Find(new[] { row[0], row[1] });
				if (stored != null)
					stored.Delete();
			}
		user.Store.AcceptChanges();
		return "0";
	}
}
