/*
 * Holds the application's settings as a typed DataSet with one table named Main, which covers sync
 * counters and dates, account and machine values, shell folder strings, update and sync flags, and
 * proxy settings. Settings builds or rebuilds that table, MainDataTable exposes its columns and
 * rows, and MainRow wraps each row with typed properties and null helpers. Construction,
 * deserialization, XML reading, cloning and table removal each end by calling InitVars, so the
 * cached table and column fields point at the live objects. Typed row events are raised after the
 * matching base DataTable events.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Microsoft.Win32;
using Ixnelix;

namespace Ixnelix
{
    /// <summary>
    /// Typed data set holding the application settings.
    /// </summary>
    [Serializable]
    [ToolboxItem(true)]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class Settings : DataSet
    {
        /// <summary>
        /// Cached reference to the Main table, refreshed by InitVars. It is null when Main is
        /// absent, for example after loading a stored schema that has no Main table or after Main
        /// is removed.
        /// </summary>
        private MainDataTable tableMain;

        /// <summary>
        /// Builds the default schema, then watches table and relation collection changes so that a
        /// removal re-runs InitVars.
        /// </summary>
        public Settings()
        {
            InitClass();
            // One handler serves both collections; SchemaChanged reacts only to removals.
            CollectionChangeEventHandler schemaChangedHandler = new CollectionChangeEventHandler(SchemaChanged);
            Tables.CollectionChanged += schemaChangedHandler;
            Relations.CollectionChanged += schemaChangedHandler;
        }

        /// <summary>
        /// Deserialization constructor. When the serialized data carries an XmlSchema string, the
        /// set is rebuilt from that schema instead of from InitClass, so the instance matches what
        /// was saved.
        /// </summary>
        protected Settings(SerializationInfo info, StreamingContext context)
        {
            string schema = (string)info.GetValue("XmlSchema", typeof(string));
            // A null schema means none was stored, so the default layout is built instead.
            if (schema != null)
            {
                DataSet dataSet = new DataSet();
                XmlTextReader schemaReader = new XmlTextReader(new StringReader(schema));
                // With the resolver cleared, reading the schema text does not fetch any external
                // resource it references.
                schemaReader.XmlResolver = null;
                dataSet.ReadXmlSchema(schemaReader);
                // Main is wrapped only when the stored schema has it; otherwise tableMain stays
                // null after InitVars.
                if (dataSet.Tables["Main"] != null)
                {
                    // The wrapper copies only table-level properties and has no columns yet; the
                    // columns and rows arrive through the Merge below, which adds missing schema.
                    Tables.Add(new MainDataTable(dataSet.Tables["Main"]));
                }
                // DataSet-level settings are copied before merging, so the merged content lives
                // under the stored name, namespace, locale, case rule and constraint setting.
                DataSetName = dataSet.DataSetName;
                Prefix = dataSet.Prefix;
                Namespace = dataSet.Namespace;
                Locale = dataSet.Locale;
                CaseSensitive = dataSet.CaseSensitive;
                EnforceConstraints = dataSet.EnforceConstraints;
                // With preserveChanges false, Merge copies the stored tables, columns and rows
                // into this instance, adding any columns or tables it lacks.
                Merge(dataSet, false, MissingSchemaAction.Add);
                // Column fields can only be bound after Merge has created the columns; bound
                // earlier, each lookup would come back null.
                InitVars();
            }
            else
            {
                InitClass();
            }
            // Restores the remaining serialized DataSet state. This runs in both branches, once
            // the schema exists.
            GetSerializationData(info, context);
            CollectionChangeEventHandler schemaChangedHandler = new CollectionChangeEventHandler(SchemaChanged);
            Tables.CollectionChanged += schemaChangedHandler;
            Relations.CollectionChanged += schemaChangedHandler;
        }

        /// <summary>
        /// Typed access to the Main table. It is hidden from property browsing, and the designer
        /// serializes its content.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        public MainDataTable Main
        {
            get { return tableMain; }
        }

        /// <summary>
        /// InitVars points tableMain at the Main table in the clone's own Tables collection, so the
        /// clone's typed accessors do not refer to another table.
        /// </summary>
        public override DataSet Clone()
        {
            Settings clone = (Settings)base.Clone();
            clone.InitVars();
            return clone;
        }

        /// <summary>
        /// Returning false keeps tables, and likewise relations, out of designer serialization; the
        /// typed class recreates them itself.
        /// </summary>
        protected override bool ShouldSerializeTables()
        {
            return false;
        }

        protected override bool ShouldSerializeRelations()
        {
            return false;
        }

        /// <summary>
        /// Replaces the whole content from XML. Reset empties the set, the XML is read into a
        /// scratch DataSet, and its Main table and settings are copied in the same way as in the
        /// deserialization constructor.
        /// </summary>
        protected override void ReadXmlSerializable(XmlReader reader)
        {
            Reset();
            DataSet dataSet = new DataSet();
            dataSet.ReadXml(reader);
            if (dataSet.Tables["Main"] != null)
            {
                Tables.Add(new MainDataTable(dataSet.Tables["Main"]));
            }
            DataSetName = dataSet.DataSetName;
            Prefix = dataSet.Prefix;
            Namespace = dataSet.Namespace;
            Locale = dataSet.Locale;
            CaseSensitive = dataSet.CaseSensitive;
            EnforceConstraints = dataSet.EnforceConstraints;
            Merge(dataSet, false, MissingSchemaAction.Add);
            InitVars();
        }

        /// <summary>
        /// Produces this set's XmlSchema by writing the schema to a memory stream and parsing it
        /// back.
        /// </summary>
        protected override XmlSchema GetSchemaSerializable()
        {
            MemoryStream stream = new MemoryStream();
            WriteXmlSchema(new XmlTextWriter(stream, null));
            // Writing leaves the stream positioned at its end, so it must be rewound or the reader
            // would find no content.
            stream.Position = 0;
            return XmlSchema.Read(new XmlTextReader(stream), null);
        }

        /// <summary>
        /// Re-reads Main from Tables by name and, when it is present, has the table rebind its
        /// column fields. When Main is absent it only leaves tableMain null.
        /// </summary>
        internal void InitVars()
        {
            tableMain = (MainDataTable)Tables["Main"];
            if (tableMain != null)
            {
                tableMain.InitVars();
            }
        }

        /// <summary>
        /// Default layout: sets the DataSet name, namespace, a fixed en-US locale, case-insensitive
        /// comparison and enforced constraints, then creates Main with all its columns.
        /// </summary>
        private void InitClass()
        {
            DataSetName = "Settings";
            Prefix = "";
            Namespace = "http://ixnelix.com/Settings.xsd";
            // The locale is fixed rather than taken from the current culture, so string comparison
            // in the set is the same on every machine.
            Locale = new CultureInfo("en-US");
            CaseSensitive = false;
            EnforceConstraints = true;
            tableMain = new MainDataTable();
            Tables.Add(tableMain);
        }

        /// <summary>
        /// Keeps the Main property out of designer serialization.
        /// </summary>
        private bool ShouldSerializeMain()
        {
            return false;
        }

        /// <summary>
        /// Any removal of a table or relation rebinds the cached fields. If Main itself was
        /// removed, tableMain becomes null instead of pointing at a detached table.
        /// </summary>
        private void SchemaChanged(object sender, CollectionChangeEventArgs e)
        {
            if (e.Action == CollectionChangeAction.Remove)
            {
                InitVars();
            }
        }

        /// <summary>
        /// Typed table for Main. It can also be enumerated directly over its rows.
        /// </summary>
        [DebuggerStepThrough]
        public class MainDataTable : DataTable, IEnumerable
        {
            /// <summary>
            /// Cached column objects. InitClass sets them for a newly built table and InitVars for
            /// columns that came from elsewhere; MainRow reads them for every property.
            /// </summary>
            private DataColumn columnLastFavCount;
            private DataColumn columnRevisionNumber;
            private DataColumn columnLastSyncDate;
            private DataColumn columnUserName;
            private DataColumn columnPassword;
            private DataColumn columnMachineGUID;
            private DataColumn columnAutoUpdates;
            private DataColumn columnOrigShellFolders;
            private DataColumn columnOrigUserShellFolders;
            private DataColumn columnBookmarkToolbarFolder;
            private DataColumn columnAutoSync;
            private DataColumn columnUserProxy;
            private DataColumn columnProxyAddr;
            private DataColumn columnProxyPort;
            private DataColumn columnUserProxyAuth;
            private DataColumn columnProxyUsr;
            private DataColumn columnProxyPwd;
            private DataColumn columnAutoSyncDelaySeconds;

            /// <summary>
            /// Typed events that carry the row already cast to MainRow.
            /// </summary>
            public event MainRowChangeEventHandler MainRowChanged;
            public event MainRowChangeEventHandler MainRowChanging;
            public event MainRowChangeEventHandler MainRowDeleted;
            public event MainRowChangeEventHandler MainRowDeleting;

            /// <summary>
            /// Creates the table with all of its columns. Settings.InitClass and CreateInstance use
            /// it.
            /// </summary>
            internal MainDataTable() : base("Main")
            {
                InitClass();
            }

            /// <summary>
            /// Copies table-level properties only, with no columns or rows, which the caller adds
            /// by merging. The table must belong to a DataSet, since that DataSet's properties are
            /// read.
            /// </summary>
            internal MainDataTable(DataTable table) : base(table.TableName)
            {
                // Case sensitivity, locale and namespace are set only when they differ from the
                // owning DataSet's; otherwise this table keeps following the values of the DataSet
                // it joins.
                if (table.CaseSensitive != table.DataSet.CaseSensitive)
                {
                    CaseSensitive = table.CaseSensitive;
                }
                // Locales are compared by name string, so en-US against en-US counts as equal.
                if (table.Locale.ToString() != table.DataSet.Locale.ToString())
                {
                    Locale = table.Locale;
                }
                if (table.Namespace != table.DataSet.Namespace)
                {
                    Namespace = table.Namespace;
                }
                Prefix = table.Prefix;
                MinimumCapacity = table.MinimumCapacity;
                DisplayExpression = table.DisplayExpression;
            }

            /// <summary>
            /// Number of entries in Rows, which also counts rows marked deleted but not yet
            /// accepted.
            /// </summary>
            [Browsable(false)]
            public int Count
            {
                get { return Rows.Count; }
            }

            /// <summary>
            /// Column accessors through which MainRow indexes its values.
            /// </summary>
            internal DataColumn LastFavCountColumn
            {
                get { return columnLastFavCount; }
            }

            internal DataColumn RevisionNumberColumn
            {
                get { return columnRevisionNumber; }
            }

            internal DataColumn LastSyncDateColumn
            {
                get { return columnLastSyncDate; }
            }

            internal DataColumn UserNameColumn
            {
                get { return columnUserName; }
            }

            internal DataColumn PasswordColumn
            {
                get { return columnPassword; }
            }

            internal DataColumn MachineGUIDColumn
            {
                get { return columnMachineGUID; }
            }

            internal DataColumn AutoUpdatesColumn
            {
                get { return columnAutoUpdates; }
            }

            internal DataColumn OrigShellFoldersColumn
            {
                get { return columnOrigShellFolders; }
            }

            internal DataColumn OrigUserShellFoldersColumn
            {
                get { return columnOrigUserShellFolders; }
            }

            internal DataColumn BookmarkToolbarFolderColumn
            {
                get { return columnBookmarkToolbarFolder; }
            }

            internal DataColumn AutoSyncColumn
            {
                get { return columnAutoSync; }
            }

            internal DataColumn UserProxyColumn
            {
                get { return columnUserProxy; }
            }

            internal DataColumn ProxyAddrColumn
            {
                get { return columnProxyAddr; }
            }

            internal DataColumn ProxyPortColumn
            {
                get { return columnProxyPort; }
            }

            internal DataColumn UserProxyAuthColumn
            {
                get { return columnUserProxyAuth; }
            }

            internal DataColumn ProxyUsrColumn
            {
                get { return columnProxyUsr; }
            }

            internal DataColumn ProxyPwdColumn
            {
                get { return columnProxyPwd; }
            }

            internal DataColumn AutoSyncDelaySecondsColumn
            {
                get { return columnAutoSyncDelaySeconds; }
            }

            /// <summary>
            /// Casts the row at the given index. Any index outside 0 to Count-1 makes the base
            /// collection throw.
            /// </summary>
            public MainRow this[int index]
            {
                get { return (MainRow)Rows[index]; }
            }

            /// <summary>
            /// Adds a row made by NewMainRow. The base collection rejects a row that belongs to
            /// another table.
            /// </summary>
            public void AddMainRow(MainRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// Builds, fills and adds a row in one step, then returns it.
            /// </summary>
            public MainRow AddMainRow(int LastFavCount, int RevisionNumber, DateTime LastSyncDate, string UserName, string Password, string MachineGUID, bool AutoUpdates, string OrigShellFolders, string OrigUserShellFolders, string BookmarkToolbarFolder, bool AutoSync, bool UserProxy, string ProxyAddr, ulong ProxyPort, bool UserProxyAuth, string ProxyUsr, string ProxyPwd, int AutoSyncDelaySeconds)
            {
                MainRow rowMainRow = (MainRow)NewRow();
                // Values are assigned by position, so their order must match the column order in
                // InitClass. If either side is reordered, values land in the wrong columns or fail
                // type conversion.
                rowMainRow.ItemArray = new object[] {
                    LastFavCount,
                    RevisionNumber,
                    LastSyncDate,
                    UserName,
                    Password,
                    MachineGUID,
                    AutoUpdates,
                    OrigShellFolders,
                    OrigUserShellFolders,
                    BookmarkToolbarFolder,
                    AutoSync,
                    UserProxy,
                    ProxyAddr,
                    ProxyPort,
                    UserProxyAuth,
                    ProxyUsr,
                    ProxyPwd,
                    AutoSyncDelaySeconds};
                Rows.Add(rowMainRow);
                return rowMainRow;
            }

            /// <summary>
            /// Enumerates the underlying DataRow objects; callers cast each one to MainRow.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                return Rows.GetEnumerator();
            }

            /// <summary>
            /// InitVars looks the columns up by name on the clone, so the cached fields match the
            /// clone's own Columns collection.
            /// </summary>
            public override DataTable Clone()
            {
                MainDataTable clone = (MainDataTable)base.Clone();
                clone.InitVars();
                return clone;
            }

            /// <summary>
            /// Lets base cloning create a MainDataTable, so rows of the copy also come from
            /// NewRowFromBuilder as MainRow.
            /// </summary>
            protected override DataTable CreateInstance()
            {
                return new MainDataTable();
            }

            /// <summary>
            /// Looks every column up by name. A column absent from Columns leaves its field null.
            /// </summary>
            internal void InitVars()
            {
                columnLastFavCount = Columns["LastFavCount"];
                columnRevisionNumber = Columns["RevisionNumber"];
                columnLastSyncDate = Columns["LastSyncDate"];
                columnUserName = Columns["UserName"];
                columnPassword = Columns["Password"];
                columnMachineGUID = Columns["MachineGUID"];
                columnAutoUpdates = Columns["AutoUpdates"];
                columnOrigShellFolders = Columns["OrigShellFolders"];
                columnOrigUserShellFolders = Columns["OrigUserShellFolders"];
                columnBookmarkToolbarFolder = Columns["BookmarkToolbarFolder"];
                columnAutoSync = Columns["AutoSync"];
                columnUserProxy = Columns["UserProxy"];
                columnProxyAddr = Columns["ProxyAddr"];
                columnProxyPort = Columns["ProxyPort"];
                columnUserProxyAuth = Columns["UserProxyAuth"];
                columnProxyUsr = Columns["ProxyUsr"];
                columnProxyPwd = Columns["ProxyPwd"];
                columnAutoSyncDelaySeconds = Columns["AutoSyncDelaySeconds"];
            }

            /// <summary>
            /// Creates the eighteen columns in the order that AddMainRow relies on. Each is
            /// element-mapped, allows DBNull and defaults to DBNull.
            /// </summary>
            private void InitClass()
            {
                columnLastFavCount = new DataColumn("LastFavCount", typeof(int), null, MappingType.Element);
                Columns.Add(columnLastFavCount);
                columnRevisionNumber = new DataColumn("RevisionNumber", typeof(int), null, MappingType.Element);
                Columns.Add(columnRevisionNumber);
                columnLastSyncDate = new DataColumn("LastSyncDate", typeof(DateTime), null, MappingType.Element);
                Columns.Add(columnLastSyncDate);
                columnUserName = new DataColumn("UserName", typeof(string), null, MappingType.Element);
                Columns.Add(columnUserName);
                columnPassword = new DataColumn("Password", typeof(string), null, MappingType.Element);
                Columns.Add(columnPassword);
                columnMachineGUID = new DataColumn("MachineGUID", typeof(string), null, MappingType.Element);
                Columns.Add(columnMachineGUID);
                columnAutoUpdates = new DataColumn("AutoUpdates", typeof(bool), null, MappingType.Element);
                Columns.Add(columnAutoUpdates);
                columnOrigShellFolders = new DataColumn("OrigShellFolders", typeof(string), null, MappingType.Element);
                Columns.Add(columnOrigShellFolders);
                columnOrigUserShellFolders = new DataColumn("OrigUserShellFolders", typeof(string), null, MappingType.Element);
                Columns.Add(columnOrigUserShellFolders);
                columnBookmarkToolbarFolder = new DataColumn("BookmarkToolbarFolder", typeof(string), null, MappingType.Element);
                Columns.Add(columnBookmarkToolbarFolder);
                columnAutoSync = new DataColumn("AutoSync", typeof(bool), null, MappingType.Element);
                Columns.Add(columnAutoSync);
                columnUserProxy = new DataColumn("UserProxy", typeof(bool), null, MappingType.Element);
                Columns.Add(columnUserProxy);
                columnProxyAddr = new DataColumn("ProxyAddr", typeof(string), null, MappingType.Element);
                Columns.Add(columnProxyAddr);
                // The column converts assigned values to ulong, so reads of ProxyPort always unbox
                // a ulong unless the value is DBNull.
                columnProxyPort = new DataColumn("ProxyPort", typeof(ulong), null, MappingType.Element);
                Columns.Add(columnProxyPort);
                columnUserProxyAuth = new DataColumn("UserProxyAuth", typeof(bool), null, MappingType.Element);
                Columns.Add(columnUserProxyAuth);
                columnProxyUsr = new DataColumn("ProxyUsr", typeof(string), null, MappingType.Element);
                Columns.Add(columnProxyUsr);
                columnProxyPwd = new DataColumn("ProxyPwd", typeof(string), null, MappingType.Element);
                Columns.Add(columnProxyPwd);
                columnAutoSyncDelaySeconds = new DataColumn("AutoSyncDelaySeconds", typeof(int), null, MappingType.Element);
                Columns.Add(columnAutoSyncDelaySeconds);
            }

            /// <summary>
            /// Creates a detached row with the table's schema; it joins the table only through
            /// AddMainRow.
            /// </summary>
            public MainRow NewMainRow()
            {
                return (MainRow)NewRow();
            }

            /// <summary>
            /// Makes every row this table creates a MainRow, which the casts in the indexer and the
            /// events depend on.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new MainRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(MainRow);
            }

            /// <summary>
            /// The base handler runs first, so plain RowChanged subscribers see the change before
            /// MainRowChanged subscribers do.
            /// </summary>
            protected override void OnRowChanged(DataRowChangeEventArgs e)
            {
                base.OnRowChanged(e);
                if (MainRowChanged != null)
                {
                    MainRowChanged(this, new MainRowChangeEvent((MainRow)e.Row, e.Action));
                }
            }

            /// <summary>
            /// Raised before the change is applied, after the base RowChanging event.
            /// </summary>
            protected override void OnRowChanging(DataRowChangeEventArgs e)
            {
                base.OnRowChanging(e);
                if (MainRowChanging != null)
                {
                    MainRowChanging(this, new MainRowChangeEvent((MainRow)e.Row, e.Action));
                }
            }

            /// <summary>
            /// Raised after a delete, following the base RowDeleted event.
            /// </summary>
            protected override void OnRowDeleted(DataRowChangeEventArgs e)
            {
                base.OnRowDeleted(e);
                if (MainRowDeleted != null)
                {
                    MainRowDeleted(this, new MainRowChangeEvent((MainRow)e.Row, e.Action));
                }
            }

            /// <summary>
            /// Raised before a delete, following the base RowDeleting event.
            /// </summary>
            protected override void OnRowDeleting(DataRowChangeEventArgs e)
            {
                base.OnRowDeleting(e);
                if (MainRowDeleting != null)
                {
                    MainRowDeleting(this, new MainRowChangeEvent((MainRow)e.Row, e.Action));
                }
            }

            /// <summary>
            /// Rows.Remove takes the row out of the table entirely instead of marking it deleted,
            /// so later change tracking no longer sees it.
            /// </summary>
            public void RemoveMainRow(MainRow row)
            {
                Rows.Remove(row);
            }
        }

        /// <summary>
        /// Typed row over one Main row. Each property reads or writes its column through the column
        /// cached by the owning table.
        /// </summary>
        [DebuggerStepThrough]
        public class MainRow : DataRow
        {
            private MainDataTable tableMain;

            internal MainRow(DataRowBuilder rb) : base(rb)
            {
                // Cached at creation so that every property can reach the table's column fields.
                tableMain = (MainDataTable)Table;
            }

            /// <summary>
            /// Returns -1 when the value is DBNull, so a stored -1 and a missing value read the
            /// same; IsLastFavCountNull tells them apart.
            /// </summary>
            public int LastFavCount
            {
                get
                {
                    if (IsLastFavCountNull())
                        return -1;
                    return (int)this[tableMain.LastFavCountColumn];
                }
                set { this[tableMain.LastFavCountColumn] = value; }
            }

            /// <summary>
            /// Also returns -1 for DBNull, with the same ambiguity as LastFavCount.
            /// </summary>
            public int RevisionNumber
            {
                get
                {
                    if (IsRevisionNumberNull())
                        return -1;
                    return (int)this[tableMain.RevisionNumberColumn];
                }
                set { this[tableMain.RevisionNumberColumn] = value; }
            }

            /// <summary>
            /// A DBNull value makes the cast throw InvalidCastException, which is rethrown as
            /// StrongTypingException; check IsLastSyncDateNull first.
            /// </summary>
            public DateTime LastSyncDate
            {
                get
                {
                    try
                    {
                        return (DateTime)this[tableMain.LastSyncDateColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[tableMain.LastSyncDateColumn] = value; }
            }

            /// <summary>
            /// A missing string reads as empty. Password, MachineGUID and the two shell folder
            /// properties follow the same rule.
            /// </summary>
            public string UserName
            {
                get
                {
                    if (IsUserNameNull())
                        return string.Empty;
                    return (string)this[tableMain.UserNameColumn];
                }
                set { this[tableMain.UserNameColumn] = value; }
            }

            public string Password
            {
                get
                {
                    if (IsPasswordNull())
                        return string.Empty;
                    return (string)this[tableMain.PasswordColumn];
                }
                set { this[tableMain.PasswordColumn] = value; }
            }

            public string MachineGUID
            {
                get
                {
                    if (IsMachineGUIDNull())
                        return string.Empty;
                    return (string)this[tableMain.MachineGUIDColumn];
                }
                set { this[tableMain.MachineGUIDColumn] = value; }
            }

            /// <summary>
            /// A missing value reads as false.
            /// </summary>
            public bool AutoUpdates
            {
                get
                {
                    if (IsAutoUpdatesNull())
                        return false;
                    return (bool)this[tableMain.AutoUpdatesColumn];
                }
                set { this[tableMain.AutoUpdatesColumn] = value; }
            }

            public string OrigShellFolders
            {
                get
                {
                    if (IsOrigShellFoldersNull())
                        return string.Empty;
                    return (string)this[tableMain.OrigShellFoldersColumn];
                }
                set { this[tableMain.OrigShellFoldersColumn] = value; }
            }

            public string OrigUserShellFolders
            {
                get
                {
                    if (IsOrigUserShellFoldersNull())
                        return string.Empty;
                    return (string)this[tableMain.OrigUserShellFoldersColumn];
                }
                set { this[tableMain.OrigUserShellFoldersColumn] = value; }
            }

            /// <summary>
            /// From this getter on, every getter throws StrongTypingException on DBNull instead of
            /// returning a default.
            /// </summary>
            public string BookmarkToolbarFolder
            {
                get
                {
                    try
                    {
                        return (string)this[tableMain.BookmarkToolbarFolderColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[tableMain.BookmarkToolbarFolderColumn] = value; }
            }

            /// <summary>
            /// For a fresh row from NewMainRow with nothing set, LastFavCount gives -1, UserName
            /// gives an empty string, and AutoSync throws StrongTypingException.
            /// </summary>
            public bool AutoSync
            {
                get
                {
                    try
                    {
                        return (bool)this[tableMain.AutoSyncColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[tableMain.AutoSyncColumn] = value; }
            }

            public bool UserProxy
            {
                get
                {
                    try
                    {
                        return (bool)this[tableMain.UserProxyColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[tableMain.UserProxyColumn] = value; }
            }

            public string ProxyAddr
            {
                get
                {
                    try
                    {
                        return (string)this[tableMain.ProxyAddrColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[tableMain.ProxyAddrColumn] = value; }
            }

            /// <summary>
            /// Because assignments are converted to ulong by the column, this unboxing cast fails
            /// only on DBNull.
            /// </summary>
            public ulong ProxyPort
            {
                get
                {
                    try
                    {
                        return (ulong)this[tableMain.ProxyPortColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[tableMain.ProxyPortColumn] = value; }
            }

            public bool UserProxyAuth
            {
                get
                {
                    try
                    {
                        return (bool)this[tableMain.UserProxyAuthColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[tableMain.UserProxyAuthColumn] = value; }
            }

            public string ProxyUsr
            {
                get
                {
                    try
                    {
                        return (string)this[tableMain.ProxyUsrColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[tableMain.ProxyUsrColumn] = value; }
            }

            public string ProxyPwd
            {
                get
                {
                    try
                    {
                        return (string)this[tableMain.ProxyPwdColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[tableMain.ProxyPwdColumn] = value; }
            }

            /// <summary>
            /// The table enforces no range on this value; any int, including zero or negative
            /// numbers, is stored as given.
            /// </summary>
            public int AutoSyncDelaySeconds
            {
                get
                {
                    try
                    {
                        return (int)this[tableMain.AutoSyncDelaySecondsColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[tableMain.AutoSyncDelaySecondsColumn] = value; }
            }

            /// <summary>
            /// Each column has a null test and a null setter. Setting writes Convert.DBNull, after
            /// which that column's getter returns its default or throws, as described for each
            /// property above.
            /// </summary>
            public bool IsLastFavCountNull()
            {
                return IsNull(tableMain.LastFavCountColumn);
            }

            /// <summary>
            /// After this call, LastFavCount reads as -1 until a value is assigned.
            /// </summary>
            public void SetLastFavCountNull()
            {
                this[tableMain.LastFavCountColumn] = Convert.DBNull;
            }

            public bool IsRevisionNumberNull()
            {
                return IsNull(tableMain.RevisionNumberColumn);
            }

            public void SetRevisionNumberNull()
            {
                this[tableMain.RevisionNumberColumn] = Convert.DBNull;
            }

            public bool IsLastSyncDateNull()
            {
                return IsNull(tableMain.LastSyncDateColumn);
            }

            /// <summary>
            /// After this call, reading LastSyncDate throws until a value is assigned.
            /// </summary>
            public void SetLastSyncDateNull()
            {
                this[tableMain.LastSyncDateColumn] = Convert.DBNull;
            }

            public bool IsUserNameNull()
            {
                return IsNull(tableMain.UserNameColumn);
            }

            public void SetUserNameNull()
            {
                this[tableMain.UserNameColumn] = Convert.DBNull;
            }

            public bool IsPasswordNull()
            {
                return IsNull(tableMain.PasswordColumn);
            }

            public void SetPasswordNull()
            {
                this[tableMain.PasswordColumn] = Convert.DBNull;
            }

            public bool IsMachineGUIDNull()
            {
                return IsNull(tableMain.MachineGUIDColumn);
            }

            public void SetMachineGUIDNull()
            {
                this[tableMain.MachineGUIDColumn] = Convert.DBNull;
            }

            public bool IsAutoUpdatesNull()
            {
                return IsNull(tableMain.AutoUpdatesColumn);
            }

            public void SetAutoUpdatesNull()
            {
                this[tableMain.AutoUpdatesColumn] = Convert.DBNull;
            }

            public bool IsOrigShellFoldersNull()
            {
                return IsNull(tableMain.OrigShellFoldersColumn);
            }

            public void SetOrigShellFoldersNull()
            {
                this[tableMain.OrigShellFoldersColumn] = Convert.DBNull;
            }

            public bool IsOrigUserShellFoldersNull()
            {
                return IsNull(tableMain.OrigUserShellFoldersColumn);
            }

            public void SetOrigUserShellFoldersNull()
            {
                this[tableMain.OrigUserShellFoldersColumn] = Convert.DBNull;
            }

            public bool IsBookmarkToolbarFolderNull()
            {
                return IsNull(tableMain.BookmarkToolbarFolderColumn);
            }

            public void SetBookmarkToolbarFolderNull()
            {
                this[tableMain.BookmarkToolbarFolderColumn] = Convert.DBNull;
            }

            public bool IsAutoSyncNull()
            {
                return IsNull(tableMain.AutoSyncColumn);
            }

            public void SetAutoSyncNull()
            {
                this[tableMain.AutoSyncColumn] = Convert.DBNull;
            }

            public bool IsUserProxyNull()
            {
                return IsNull(tableMain.UserProxyColumn);
            }

            public void SetUserProxyNull()
            {
                this[tableMain.UserProxyColumn] = Convert.DBNull;
            }

            public bool IsProxyAddrNull()
            {
                return IsNull(tableMain.ProxyAddrColumn);
            }

            public void SetProxyAddrNull()
            {
                this[tableMain.ProxyAddrColumn] = Convert.DBNull;
            }

            public bool IsProxyPortNull()
            {
                return IsNull(tableMain.ProxyPortColumn);
            }

            public void SetProxyPortNull()
            {
                this[tableMain.ProxyPortColumn] = Convert.DBNull;
            }

            public bool IsUserProxyAuthNull()
            {
                return IsNull(tableMain.UserProxyAuthColumn);
            }

            public void SetUserProxyAuthNull()
            {
                this[tableMain.UserProxyAuthColumn] = Convert.DBNull;
            }

            public bool IsProxyUsrNull()
            {
                return IsNull(tableMain.ProxyUsrColumn);
            }

            public void SetProxyUsrNull()
            {
                this[tableMain.ProxyUsrColumn] = Convert.DBNull;
            }

            public bool IsProxyPwdNull()
            {
                return IsNull(tableMain.ProxyPwdColumn);
            }

            public void SetProxyPwdNull()
            {
                this[tableMain.ProxyPwdColumn] = Convert.DBNull;
            }

            public bool IsAutoSyncDelaySecondsNull()
            {
                return IsNull(tableMain.AutoSyncDelaySecondsColumn);
            }

            public void SetAutoSyncDelaySecondsNull()
            {
                this[tableMain.AutoSyncDelaySecondsColumn] = Convert.DBNull;
            }
        }

        /// <summary>
        /// Event data for the typed row events, pairing the row with the DataRowAction taken from
        /// the base event.
        /// </summary>
        [DebuggerStepThrough]
        public class MainRowChangeEvent : EventArgs
        {
            private MainRow eventRow;
            private DataRowAction eventAction;

            public MainRowChangeEvent(MainRow row, DataRowAction action)
            {
                eventRow = row;
                eventAction = action;
            }

            public MainRow Row
            {
                get { return eventRow; }
            }

            public DataRowAction Action
            {
                get { return eventAction; }
            }
        }

        /// <summary>
        /// Handler signature shared by the four Main row events.
        /// </summary>
        public delegate void MainRowChangeEventHandler(object sender, MainRowChangeEvent e);
    }
}
