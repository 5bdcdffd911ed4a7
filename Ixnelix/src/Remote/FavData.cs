/*
 * Typed DataSet that carries favorites and directories between the client and the web service. It
 * has a Favorite table keyed by Directory plus FavName and a Directory table keyed by Directory
 * plus DirName, each with typed rows. The constructor builds both schemas through InitClass. XML
 * deserialization and Clone produce tables whose columns arrive afterwards, so each of those paths
 * ends in InitVars, which rebinds the cached table and column fields by name. Row properties read
 * through those cached columns, so they work only once InitClass or InitVars has bound them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace Ixnelix.Remote
{
    /// <summary>
    /// Typed data set holding a set of favorites and their directories, as it crosses the web service.
    /// </summary>
    [Serializable]
    [ToolboxItem(true)]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class FavData : DataSet
    {
        /// <summary>
        /// Cached references to the two tables; InitVars sets them to null when the set holds no
        /// table of that name.
        /// </summary>
        private FavoriteDataTable tableFavorite;
        private DirectoryDataTable tableDirectory;

        public FavData()
        {
            InitClass();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        public FavoriteDataTable Favorite
        {
            get { return tableFavorite; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        public DirectoryDataTable Directory
        {
            get { return tableDirectory; }
        }

        /// <summary>
        /// InitVars points the clone's cached fields at the tables the clone actually holds.
        /// </summary>
        public override DataSet Clone()
        {
            FavData clone = (FavData)base.Clone();
            clone.InitVars();
            return clone;
        }

        /// <summary>
        /// Returning false here and in ShouldSerializeRelations keeps the Tables and Relations
        /// collections out of designer serialization.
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
        /// Rebuilds the set from XML in several steps. Reset empties it, and a plain DataSet parses
        /// the XML. An empty typed table is added for each known table that is present, and Merge
        /// with MissingSchemaAction.Add copies in their columns and rows. InitVars then binds the
        /// fields. If the XML has no Directory table, tableDirectory is null afterwards.
        /// </summary>
        protected override void ReadXmlSerializable(XmlReader reader)
        {
            Reset();
            DataSet dataSet = new DataSet();
            dataSet.ReadXml(reader);
            if (dataSet.Tables["Favorite"] != null)
            {
                // The copy constructor adds no columns; the Merge below supplies them.
                Tables.Add(new FavoriteDataTable(dataSet.Tables["Favorite"]));
            }
            if (dataSet.Tables["Directory"] != null)
            {
                Tables.Add(new DirectoryDataTable(dataSet.Tables["Directory"]));
            }
            // These settings are copied before Merge, so the merge runs under the source's
            // CaseSensitive and EnforceConstraints.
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
        /// Writes the schema into memory and parses it back as an XmlSchema. Position is reset to 0
        /// so the reader starts at the beginning rather than where writing stopped.
        /// </summary>
        protected override XmlSchema GetSchemaSerializable()
        {
            MemoryStream stream = new MemoryStream();
            WriteXmlSchema(new XmlTextWriter(stream, null));
            stream.Position = 0;
            return XmlSchema.Read(new XmlTextReader(stream), null);
        }

        /// <summary>
        /// Looks each table up by name. An absent table gives null, and its column binding is
        /// skipped.
        /// </summary>
        internal void InitVars()
        {
            tableFavorite = (FavoriteDataTable)Tables["Favorite"];
            if (tableFavorite != null)
            {
                tableFavorite.InitVars();
            }
            tableDirectory = (DirectoryDataTable)Tables["Directory"];
            if (tableDirectory != null)
            {
                tableDirectory.InitVars();
            }
        }

        /// <summary>
        /// Sets the fixed name, namespace and en-US locale, then creates both tables with their
        /// full schemas.
        /// </summary>
        private void InitClass()
        {
            DataSetName = "FavData";
            Prefix = "";
            Namespace = "http://www.ixnelix.example/FavData.xsd";
            Locale = new CultureInfo("en-US");
            // CaseSensitive false is inherited by both tables, so key lookups and the unique
            // constraints ignore case.
            CaseSensitive = false;
            // With EnforceConstraints on, the key constraints of both tables reject a duplicate or
            // null key as a row is added.
            EnforceConstraints = true;
            tableFavorite = new FavoriteDataTable();
            Tables.Add(tableFavorite);
            tableDirectory = new DirectoryDataTable();
            Tables.Add(tableDirectory);
        }

        /// <summary>
        /// Favorite table: one row per favorite, identified by the pair Directory and FavName.
        /// </summary>
        [DebuggerStepThrough]
        public class FavoriteDataTable : DataTable, IEnumerable
        {
            private DataColumn columnDirectory;
            private DataColumn columnFavName;
            private DataColumn columnUrl;
            private DataColumn columnUrlData;
            private DataColumn columnSaveDate;
            private DataColumn columnStatus;

            internal FavoriteDataTable() : base("Favorite")
            {
                InitClass();
            }

            /// <summary>
            /// Takes only the name, namespace, prefix, capacity and display expression from the
            /// table. Columns are added later by FavData's Merge, and InitVars binds them.
            /// </summary>
            internal FavoriteDataTable(DataTable table) : base(table.TableName)
            {
                Namespace = table.Namespace;
                Prefix = table.Prefix;
                MinimumCapacity = table.MinimumCapacity;
                DisplayExpression = table.DisplayExpression;
            }

            [Browsable(false)]
            public int Count
            {
                get { return Rows.Count; }
            }

            internal DataColumn DirectoryColumn
            {
                get { return columnDirectory; }
            }

            internal DataColumn FavNameColumn
            {
                get { return columnFavName; }
            }

            internal DataColumn UrlColumn
            {
                get { return columnUrl; }
            }

            internal DataColumn UrlDataColumn
            {
                get { return columnUrlData; }
            }

            internal DataColumn SaveDateColumn
            {
                get { return columnSaveDate; }
            }

            internal DataColumn StatusColumn
            {
                get { return columnStatus; }
            }

            /// <summary>
            /// Rows.Find uses the primary key set in InitClass, so the arguments go in key order:
            /// Directory, then FavName. It returns null on no match. Because the set is
            /// case-insensitive, ("links", "news") also finds a row stored as ("Links", "News").
            /// </summary>
            public FavoriteRow FindByDirectoryFavName(string Directory, string FavName)
            {
                return (FavoriteRow)Rows.Find(new object[] {Directory, FavName});
            }

            public IEnumerator GetEnumerator()
            {
                return Rows.GetEnumerator();
            }

            /// <summary>
            /// The base Clone creates the new table through CreateInstance and copies the schema;
            /// InitVars then binds the copy's column fields.
            /// </summary>
            public override DataTable Clone()
            {
                FavoriteDataTable clone = (FavoriteDataTable)base.Clone();
                clone.InitVars();
                return clone;
            }

            /// <summary>
            /// Lets the base class produce a FavoriteDataTable rather than a plain DataTable when
            /// it copies this table.
            /// </summary>
            protected override DataTable CreateInstance()
            {
                return new FavoriteDataTable();
            }

            /// <summary>
            /// Rebinds each column field by name. A column the table lacks gives null.
            /// </summary>
            internal void InitVars()
            {
                columnDirectory = Columns["Directory"];
                columnFavName = Columns["FavName"];
                columnUrl = Columns["Url"];
                columnUrlData = Columns["UrlData"];
                columnSaveDate = Columns["SaveDate"];
                columnStatus = Columns["Status"];
            }

            /// <summary>
            /// Defines six element-mapped columns: four strings, SaveDate as DateTime and Status as
            /// int.
            /// </summary>
            private void InitClass()
            {
                columnDirectory = new DataColumn("Directory", typeof(string), null, MappingType.Element);
                Columns.Add(columnDirectory);
                columnFavName = new DataColumn("FavName", typeof(string), null, MappingType.Element);
                Columns.Add(columnFavName);
                columnUrl = new DataColumn("Url", typeof(string), null, MappingType.Element);
                Columns.Add(columnUrl);
                columnUrlData = new DataColumn("UrlData", typeof(string), null, MappingType.Element);
                Columns.Add(columnUrlData);
                columnSaveDate = new DataColumn("SaveDate", typeof(DateTime), null, MappingType.Element);
                Columns.Add(columnSaveDate);
                columnStatus = new DataColumn("Status", typeof(int), null, MappingType.Element);
                Columns.Add(columnStatus);
                // With isPrimaryKey true, this pair becomes the table's PrimaryKey. Find needs
                // that key, and it rejects a second row with the same Directory and FavName.
                Constraints.Add(new UniqueConstraint("FavoriteKey", new DataColumn[] {columnDirectory, columnFavName}, true));
                // Only the key columns are required. The other four may hold DBNull, which the row
                // getters report as StrongTypingException.
                columnDirectory.AllowDBNull = false;
                columnFavName.AllowDBNull = false;
            }

            public FavoriteRow NewFavoriteRow()
            {
                return (FavoriteRow)NewRow();
            }

            /// <summary>
            /// NewRow calls this, so every row of the table is a FavoriteRow and the cast in
            /// NewFavoriteRow holds.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new FavoriteRow(builder);
            }

            /// <summary>
            /// Tells the base class which row type to use when it builds arrays of rows.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(FavoriteRow);
            }

            public void RemoveFavoriteRow(FavoriteRow row)
            {
                Rows.Remove(row);
            }
        }

        /// <summary>
        /// Directory table: one row per folder, identified by Directory plus DirName. It is built,
        /// copied and rebound the same way as FavoriteDataTable.
        /// </summary>
        [DebuggerStepThrough]
        public class DirectoryDataTable : DataTable, IEnumerable
        {
            private DataColumn columnDirectory;
            private DataColumn columnDirName;
            private DataColumn columnSaveDate;
            private DataColumn columnStatus;

            internal DirectoryDataTable() : base("Directory")
            {
                InitClass();
            }

            internal DirectoryDataTable(DataTable table) : base(table.TableName)
            {
                Namespace = table.Namespace;
                Prefix = table.Prefix;
                MinimumCapacity = table.MinimumCapacity;
                DisplayExpression = table.DisplayExpression;
            }

            [Browsable(false)]
            public int Count
            {
                get { return Rows.Count; }
            }

            internal DataColumn DirectoryColumn
            {
                get { return columnDirectory; }
            }

            internal DataColumn DirNameColumn
            {
                get { return columnDirName; }
            }

            internal DataColumn SaveDateColumn
            {
                get { return columnSaveDate; }
            }

            internal DataColumn StatusColumn
            {
                get { return columnStatus; }
            }

            /// <summary>
            /// The arguments go in key order: Directory, then DirName. Matching ignores case, and
            /// the result is null when no row matches.
            /// </summary>
            public DirectoryRow FindByDirectoryDirName(string Directory, string DirName)
            {
                return (DirectoryRow)Rows.Find(new object[] {Directory, DirName});
            }

            public IEnumerator GetEnumerator()
            {
                return Rows.GetEnumerator();
            }

            public override DataTable Clone()
            {
                DirectoryDataTable clone = (DirectoryDataTable)base.Clone();
                clone.InitVars();
                return clone;
            }

            protected override DataTable CreateInstance()
            {
                return new DirectoryDataTable();
            }

            internal void InitVars()
            {
                columnDirectory = Columns["Directory"];
                columnDirName = Columns["DirName"];
                columnSaveDate = Columns["SaveDate"];
                columnStatus = Columns["Status"];
            }

            private void InitClass()
            {
                columnDirectory = new DataColumn("Directory", typeof(string), null, MappingType.Element);
                Columns.Add(columnDirectory);
                columnDirName = new DataColumn("DirName", typeof(string), null, MappingType.Element);
                Columns.Add(columnDirName);
                columnSaveDate = new DataColumn("SaveDate", typeof(DateTime), null, MappingType.Element);
                Columns.Add(columnSaveDate);
                columnStatus = new DataColumn("Status", typeof(int), null, MappingType.Element);
                Columns.Add(columnStatus);
                // With isPrimaryKey true, this pair becomes the PrimaryKey used by
                // FindByDirectoryDirName, and a duplicate pair is rejected.
                Constraints.Add(new UniqueConstraint("DirectoryKey", new DataColumn[] {columnDirectory, columnDirName}, true));
                columnDirectory.AllowDBNull = false;
                columnDirName.AllowDBNull = false;
            }

            public DirectoryRow NewDirectoryRow()
            {
                return (DirectoryRow)NewRow();
            }

            /// <summary>
            /// Makes every row created by NewRow a DirectoryRow, so the cast in NewDirectoryRow
            /// holds.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DirectoryRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(DirectoryRow);
            }

            public void RemoveDirectoryRow(DirectoryRow row)
            {
                Rows.Remove(row);
            }
        }

        /// <summary>
        /// Typed access to one favorite; each property reads and writes through the column fields
        /// of its owning table.
        /// </summary>
        [DebuggerStepThrough]
        public class FavoriteRow : DataRow
        {
            private FavoriteDataTable tableFavorite;

            internal FavoriteRow(DataRowBuilder rb) : base(rb)
            {
                // The owning table is cached once; the properties rely on its column fields being
                // bound.
                tableFavorite = (FavoriteDataTable)Table;
            }

            public string Directory
            {
                // No DBNull handling here, because the table forbids null in both key columns.
                get { return (string)this[tableFavorite.DirectoryColumn]; }
                set { this[tableFavorite.DirectoryColumn] = value; }
            }

            public string FavName
            {
                get { return (string)this[tableFavorite.FavNameColumn]; }
                set { this[tableFavorite.FavNameColumn] = value; }
            }

            public string Url
            {
                get
                {
                    // Casting DBNull.Value to string throws InvalidCastException. It is rethrown
                    // as StrongTypingException, with the original as inner exception, so an empty
                    // Url surfaces as that exception type.
                    try
                    {
                        return (string)this[tableFavorite.UrlColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[tableFavorite.UrlColumn] = value; }
            }

            public string UrlData
            {
                get
                {
                    try
                    {
                        return (string)this[tableFavorite.UrlDataColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[tableFavorite.UrlDataColumn] = value; }
            }

            public DateTime SaveDate
            {
                get
                {
                    try
                    {
                        // Unboxing DBNull to DateTime fails the same way. A row whose SaveDate was
                        // never set therefore throws here rather than returning a default date.
                        return (DateTime)this[tableFavorite.SaveDateColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[tableFavorite.SaveDateColumn] = value; }
            }

            public int Status
            {
                get
                {
                    try
                    {
                        // An unset Status throws StrongTypingException instead of yielding 0.
                        return (int)this[tableFavorite.StatusColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[tableFavorite.StatusColumn] = value; }
            }
        }

        /// <summary>
        /// Typed access to one directory row, reading through the cached columns of its
        /// DirectoryDataTable.
        /// </summary>
        [DebuggerStepThrough]
        public class DirectoryRow : DataRow
        {
            private DirectoryDataTable tableDirectory;

            internal DirectoryRow(DataRowBuilder rb) : base(rb)
            {
                tableDirectory = (DirectoryDataTable)Table;
            }

            public string Directory
            {
                // The key columns forbid null, so these getters cast without a DBNull check.
                get { return (string)this[tableDirectory.DirectoryColumn]; }
                set { this[tableDirectory.DirectoryColumn] = value; }
            }

            public string DirName
            {
                get { return (string)this[tableDirectory.DirNameColumn]; }
                set { this[tableDirectory.DirNameColumn] = value; }
            }

            public DateTime SaveDate
            {
                get
                {
                    try
                    {
                        // Both non-key getters turn the InvalidCastException from DBNull into
                        // StrongTypingException, as FavoriteRow does.
                        return (DateTime)this[tableDirectory.SaveDateColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[tableDirectory.SaveDateColumn] = value; }
            }

            public int Status
            {
                get
                {
                    try
                    {
                        return (int)this[tableDirectory.StatusColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set { this[tableDirectory.StatusColumn] = value; }
            }
        }
    }
}
