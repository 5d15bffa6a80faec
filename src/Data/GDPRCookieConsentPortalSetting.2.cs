/*
 * Maps one portal's cookie-consent settings row to an active-record object built on a SubSonic
 * repository, with static finders, paging and an instance Save/Add/Update/Delete path. Each
 * instance picks its repository in Init: a shared static in-memory test repository when the
 * connection string is "test", otherwise a live repository over the database. The table schema
 * from that repository drives dirty tracking. Property setters record a changed column only once
 * the record is marked loaded, and Update writes only when that list is non-empty. The settings
 * also expose their related cookie rows, cached per setting id for thirty minutes and filtered by
 * cookie type on demand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Serialization;
using GalmeZa.External.SubSonic.Schema;
using GalmeZa.External.SubSonic.DataProviders;
using GalmeZa.External.SubSonic.Repository;
using GalmeZa.External.SubSonic.Extensions;
using DotNetNuke.Common.Utilities;

namespace GalmeZa.Data
{
    /// <summary>
    /// Active-record entity; a freshly constructed instance starts as new and not loaded until a
    /// load or a static finder says otherwise.
    /// </summary>
    [Serializable]
    
    public class GDPRCookieConsentPortalSetting : IActiveRecord
    {                
        #region Built-in testing
        /// <summary>
        /// One test repository shared by every instance and every static finder in test mode, so
        /// items added through Setup are visible to all of them until ResetTestRepo replaces it.
        /// </summary>
        static TestRepository<GDPRCookieConsentPortalSetting> _testRepo;

        /// <summary>
        /// Set by Init from the connection string; when true, the test repository is used and the
        /// command builders return blank commands.
        /// </summary>
        public bool TestMode = false;
        static void SetTestRepo() {
            // Creates the test repository only on first use; later calls keep the existing one and
            // its items.
            _testRepo = _testRepo ?? new TestRepository<GDPRCookieConsentPortalSetting>(new SiteSqlServerDB());
        }
        public static void ResetTestRepo() {
            // Clearing first forces SetTestRepo to build a fresh, empty repository.
            _testRepo = null;
            SetTestRepo();
        }
        public static void Setup(List<GDPRCookieConsentPortalSetting> testlist) {
            SetTestRepo();
            foreach (GDPRCookieConsentPortalSetting item in testlist) {
                // Items go straight into the repository's item list, so later Find, All and
                // SingleOrDefault calls in test mode return them.
                _testRepo._items.Add(item);
            }
        }
        public static void Setup(GDPRCookieConsentPortalSetting item)
        {
            SetTestRepo();
            _testRepo._items.Add(item);
        }
        
        public static void Setup(int testItems) {
            SetTestRepo();
            // Adds the given number of default-valued records; with 0 or a negative count the loop
            // does not run and nothing is added.
            for(int i=0;i<testItems;i++){
                GDPRCookieConsentPortalSetting item=new GDPRCookieConsentPortalSetting();
                _testRepo._items.Add(item);
            }
        } 
        #endregion        
        /// <summary>
        /// Chosen once in Init and used by every instance operation; static methods build their own
        /// through GetRepo instead.
        /// </summary>
        IRepository<GDPRCookieConsentPortalSetting> _repo;
        /// <summary>
        /// Table schema from the repository; each property setter looks up its own column here by
        /// name.
        /// </summary>
        ITable tbl;
        private bool _isNew;
        public bool IsNew() {
            return _isNew;
        }
        
        private bool _isLoaded;
        /// <summary>
        /// The loaded flag gates dirty tracking in every property setter, so it must be set before
        /// changes are made if they are to be saved by Update.
        /// </summary>
        public void SetIsLoaded(bool isLoaded) {
            _isLoaded = isLoaded;
        }

        public void SetIsNew(bool isNew)
        {
            _isNew = isNew;
        }
        public bool IsLoaded() {
            return _isLoaded;
        }

        public bool IsDirty() {
            // True once any setter has recorded a changed column since the last write by Update.
            return _dirtyColumns.Count > 0;
        }

        /// <summary>
        /// Columns changed after loading, each listed at most once; Update empties it after
        /// writing.
        /// </summary>
        private List<IColumn> _dirtyColumns;
        public List<IColumn> GetDirtyColumns() {
            return _dirtyColumns;
        }

        SiteSqlServerDB _db;
        
        /// <summary>
        /// Creates a new GDPRCookieConsentPortalSetting object.
        /// </summary>
        public GDPRCookieConsentPortalSetting(string connectionString, string providerName)
        {
            // Init must run after _db is assigned because it reads the connection string from it.
            _db=new SiteSqlServerDB(connectionString, providerName);
            Init();
        }
        private void Init() {
            // The comparison ignores case, so "TEST" or "Test" also switch to the shared test
            // repository.
            TestMode = _db.DataProvider.ConnectionString.Equals("test", StringComparison.InvariantCultureIgnoreCase);
            
            // Created before any property can be set, since every setter checks and appends to
            // this list.
            _dirtyColumns = new List<IColumn>();
            if(TestMode) {
                SetTestRepo();
                _repo=_testRepo;
            }
            else {
                _repo = new SubSonicRepository<GDPRCookieConsentPortalSetting>(_db);
            }
            tbl=_repo.GetTable();
            
            // A fresh object is new, so Save on it inserts rather than updates.
            SetIsNew(true);
        }
        
        /// <summary>
        /// Creates a new GDPRCookieConsentPortalSetting object.
        /// </summary>
        public GDPRCookieConsentPortalSetting()
		{
            _db=new SiteSqlServerDB();
            Init();
		}
        
        /// <summary>
        /// Gets the column collection
        /// </summary>
				public IList<IColumn> Columns {
			get { return tbl.Columns; }
		}
		
				
		/// <summary>
		/// Creates a new GDPRCookieConsentPortalSetting object.
		/// </summary>
		public GDPRCookieConsentPortalSetting(Expression<Func<GDPRCookieConsentPortalSetting, bool>> expression):this()
		{
			// The chained parameterless constructor has already run Init, so _repo is ready;
			// IsLoaded then holds the repository's answer to whether a matching row was read into
			// this object.
			SetIsLoaded(_repo.Load(this,expression));
		}
		
		#region Type Repo
		
		/// <summary>
		/// Builds a new database object and repository on every call; only the test repository is
		/// shared between calls.
		/// </summary>
		internal static IRepository<GDPRCookieConsentPortalSetting> GetRepo(string connectionString, string providerName) {
            SiteSqlServerDB _db;
            // A null or empty connection string means the default database and the provider name
            // is not used; GetRepo() relies on this by passing two empty strings.
            if(String.IsNullOrEmpty(connectionString)) {
                _db = new SiteSqlServerDB();
            }
            else {
            _db = new SiteSqlServerDB(connectionString, providerName);
            }
            IRepository<GDPRCookieConsentPortalSetting> _repo;
            // Unlike Init, the test choice here comes from the database object's own TestMode.
            if(_db.TestMode) {
                SetTestRepo();
                _repo = _testRepo;
            }
            else {
                _repo = new SubSonicRepository<GDPRCookieConsentPortalSetting>(_db);
            }
            return _repo;
        }
        internal static IRepository<GDPRCookieConsentPortalSetting> GetRepo() {
            return GetRepo("", "");
        }
		
        
        /// <summary>
		/// Returns a single record if it exists, returns null if it doesn't
		/// </summary>
        public static GDPRCookieConsentPortalSetting SingleOrDefault(Expression<Func<GDPRCookieConsentPortalSetting, bool>> expression) {
		    // The first match, if any, is marked loaded and not new, so later property changes are
		    // tracked and Save updates instead of inserting; with no match the result is null.
		    var results = GetRepo().Find(expression);
            GDPRCookieConsentPortalSetting single = null;
            if(results.Count() > 0) {
                single = results.ToList<GDPRCookieConsentPortalSetting>()[0];
                single.SetIsLoaded(true);
                single.SetIsNew(false);
            }
            return single;
		}
        
        
        /// <summary>
		/// Returns a single record if it exists, returns null if it doesn't
		/// </summary>
        public static GDPRCookieConsentPortalSetting SingleOrDefault(Expression<Func<GDPRCookieConsentPortalSetting, bool>> expression, string connectionString, string providerName) {
		    // Same steps as the overload above, against the given connection; an empty connection
		    // string falls back to the default database.
		    var results = GetRepo(connectionString, providerName).Find(expression);
            GDPRCookieConsentPortalSetting single = null;
            if(results.Count() > 0) {
                single = results.ToList<GDPRCookieConsentPortalSetting>()[0];
                single.SetIsLoaded(true);
                single.SetIsNew(false);
            }
            return single;
		}

        public static bool Exists(Expression<Func<GDPRCookieConsentPortalSetting, bool>> expression, string connectionString, string providerName) {
            // Applies the predicate with Any over the query of all rows, giving false when nothing
            // matches.
            return GDPRCookieConsentPortalSetting.All(connectionString, providerName).Any(expression);
        }

        public static bool Exists(Expression<Func<GDPRCookieConsentPortalSetting, bool>> expression) {
			return GDPRCookieConsentPortalSetting.All().Any(expression);
		}
		
		public static IList<GDPRCookieConsentPortalSetting> Find(Expression<Func<GDPRCookieConsentPortalSetting, bool>> expression) {
            // ToList runs the query at once, so the caller gets a filled list rather than a
            // deferred query.
            return GetRepo().Find(expression).ToList();
		}
		public static IList<GDPRCookieConsentPortalSetting> Find(Expression<Func<GDPRCookieConsentPortalSetting, bool>> expression, string connectionString, string providerName) {
            return GetRepo(connectionString, providerName).Find(expression).ToList();
		}
		
		public static IQueryable<GDPRCookieConsentPortalSetting> All(string connectionString, string providerName) {
            // Returns a query that has not yet run; any filtering the caller adds is applied when
            // it is enumerated.
            return GetRepo(connectionString, providerName).GetAll();
		}

		public static IQueryable<GDPRCookieConsentPortalSetting> All() {
            return GetRepo().GetAll();
		}
		public static PagedList<GDPRCookieConsentPortalSetting> GetPaged(string sortBy, int pageIndex, int pageSize, string connectionString, string providerName) {
            // Sorting, paging and counting are all done by the repository's GetPaged.
            return GetRepo(connectionString, providerName).GetPaged(sortBy, pageIndex, pageSize);
		}
        public static PagedList<GDPRCookieConsentPortalSetting> GetPaged(string sortBy, int pageIndex, int pageSize) {
            return GetRepo().GetPaged(sortBy, pageIndex, pageSize);
        }
		public static PagedList<GDPRCookieConsentPortalSetting> GetPaged(int pageIndex, int pageSize, string connectionString, string providerName) {
            return GetRepo(connectionString, providerName).GetPaged(pageIndex, pageSize);
		}
        public static PagedList<GDPRCookieConsentPortalSetting> GetPaged(int pageIndex, int pageSize) {
            return GetRepo().GetPaged(pageIndex, pageSize);
        }
        #endregion
        
        #region Keys
        
        /// <summary>
        /// Returns the Name of the Key Column in DB. 
        /// </summary>
        public string KeyName()
        {
            // SetKeyValue finds the key property by this string through reflection, so it must
            // stay equal to the key property's name.
            return "PortalSettingId";
        }
        
        /// <summary>
        /// Gets the value of the Key Column.
        /// </summary>
        public object KeyValue()
        {
            return this.PortalSettingId;
        }
        
        public void SetKeyValue(object value) {
            // Null and DBNull leave the key unchanged; any other value is converted to int and
            // written through the property named by KeyName.
            if(value!=null && value != DBNull.Value)
            {
                var settable = value.ChangeTypeTo<int>();
                    this.GetType().GetProperty(this.KeyName()).SetValue(this,settable,null);
            }
        }
        #endregion
        
        #region string helpers
        public override string ToString()
        {
            return this.Message.ToString();
        }
        
        public override bool Equals(object obj)
        {
			// Only objects of exactly this type compare by key, so two records both with
			// PortalSettingId 5 are equal even if other fields differ; anything else falls back to
			// the base comparison.
			if(obj != null && obj.GetType()==typeof(GDPRCookieConsentPortalSetting))
			{
				GDPRCookieConsentPortalSetting compareTo = (GDPRCookieConsentPortalSetting)obj;
                return object.Equals(compareTo.KeyValue(), this.KeyValue());
            }else
			{
                return base.Equals(obj);
            }
            
        }
        
        public override int GetHashCode()
        {
            // Uses the same key as Equals, so equal records share a hash code; changing
            // PortalSettingId while the object is held in a hash set or used as a dictionary key
            // changes its hash.
            return this.PortalSettingId; 
        }
        #endregion
        

        #region IActiveRecord Members


        #region Columns Struct
        /// <summary>
        /// Static counterparts of KeyName and DescriptorColumn for callers that have no instance.
        /// </summary>
        public static string GetKeyColumn()
        {
            return "PortalSettingId";
        }
        public static string GetDescriptorColumn()
        {
            return "Message";
        }
        #endregion
        public string DescriptorValue()
        {
            return this.Message.ToString();
        }

        public string DescriptorColumn()
        {
            return "Message";
        }
        #endregion
        /// <summary>
        /// Left out of XML serialization; each read builds a new query for cookies whose
        /// PortalSettingId equals this record's key, against the default repository rather than
        /// this instance's connection.
        /// </summary>
        [XmlIgnore]
        public IQueryable<GDPRCookieConsentPortalCookie> GDPRCookieConsentPortalCookies
        {
            get {
                return GDPRCookieConsentPortalCookie.GetRepo().GetAll().Where(x => x.PortalSettingId == this._PortalSettingId);
            }    
        }
                
				[XmlAttribute]
		[Bindable(true)]
		public int PortalSettingId 
		{
			get { return this._PortalSettingId; }
			set 
			{
								// Pattern shared by every column property: an unchanged value does
								// nothing; a new value is stored, and its column is added to the
								// dirty list only if the table has that column, it is not already
								// listed, and the record is loaded. Values set before the record
								// is marked loaded are stored but not listed, so Update will not
								// write them.
								if(this._PortalSettingId != value)
				{
				this._PortalSettingId = value;
				var col = this.tbl.Columns.SingleOrDefault(x=>x.Name=="PortalSettingId");
				if(col != null && !_dirtyColumns.Any(x=>x.Name==col.Name) && _isLoaded)
				{
				this._dirtyColumns.Add(col);
				}
				}
            }
		}
		
				[XmlAttribute]
		[Bindable(true)]
		public int PortalId 
		{
			get { return this._PortalId; }
			set 
			{
								if(this._PortalId != value)
				{
				this._PortalId = value;
				var col = this.tbl.Columns.SingleOrDefault(x=>x.Name=="PortalId");
				if(col != null && !_dirtyColumns.Any(x=>x.Name==col.Name) && _isLoaded)
				{
				this._dirtyColumns.Add(col);
				}
				}
            }
		}
		
				[XmlAttribute]
		[Bindable(true)]
		public int NoticePositionId 
		{
			get { return this._NoticePositionId; }
			set 
			{
								if(this._NoticePositionId != value)
				{
				this._NoticePositionId = value;
				var col = this.tbl.Columns.SingleOrDefault(x=>x.Name=="NoticePositionId");
				if(col != null && !_dirtyColumns.Any(x=>x.Name==col.Name) && _isLoaded)
				{
				this._dirtyColumns.Add(col);
				}
				}
            }
		}
		
				[XmlAttribute]
		[Bindable(true)]
		public string Message 
		{
			get { return this._Message; }
			set 
			{
								// String inequality compares by value, so assigning an equal
								// string marks nothing dirty.
								if(this._Message != value)
				{
				this._Message = value;
				var col = this.tbl.Columns.SingleOrDefault(x=>x.Name=="Message");
				if(col != null && !_dirtyColumns.Any(x=>x.Name==col.Name) && _isLoaded)
				{
				this._dirtyColumns.Add(col);
				}
				}
            }
		}
		
				[XmlAttribute]
		[Bindable(true)]
		public string ContinueButtonText 
		{
			get { return this._ContinueButtonText; }
			set 
			{
								if(this._ContinueButtonText != value)
				{
				this._ContinueButtonText = value;
				var col = this.tbl.Columns.SingleOrDefault(x=>x.Name=="ContinueButtonText");
				if(col != null && !_dirtyColumns.Any(x=>x.Name==col.Name) && _isLoaded)
				{
				this._dirtyColumns.Add(col);
				}
				}
            }
		}
		
				[XmlAttribute]
		[Bindable(true)]
		public int CookieTypeId 
		{
			get { return this._CookieTypeId; }
			set 
			{
								if(this._CookieTypeId != value)
				{
				this._CookieTypeId = value;
				var col = this.tbl.Columns.SingleOrDefault(x=>x.Name=="CookieTypeId");
				if(col != null && !_dirtyColumns.Any(x=>x.Name==col.Name) && _isLoaded)
				{
				this._dirtyColumns.Add(col);
				}
				}
            }
		}
		
				[XmlAttribute]
		[Bindable(true)]
		public int? CookiePolicyTabId 
		{
			get { return this._CookiePolicyTabId; }
			set 
			{
								// Nullable comparison treats null and a number as different, so
								// setting null over 5 marks the column dirty, while null over null
								// does not.
								if(this._CookiePolicyTabId != value)
				{
				this._CookiePolicyTabId = value;
				var col = this.tbl.Columns.SingleOrDefault(x=>x.Name=="CookiePolicyTabId");
				if(col != null && !_dirtyColumns.Any(x=>x.Name==col.Name) && _isLoaded)
				{
				this._dirtyColumns.Add(col);
				}
				}
            }
		}
		
				[XmlAttribute]
		[Bindable(true)]
		public string CookiePolicyButtonText 
		{
			get { return this._CookiePolicyButtonText; }
			set 
			{
								if(this._CookiePolicyButtonText != value)
				{
				this._CookiePolicyButtonText = value;
				var col = this.tbl.Columns.SingleOrDefault(x=>x.Name=="CookiePolicyButtonText");
				if(col != null && !_dirtyColumns.Any(x=>x.Name==col.Name) && _isLoaded)
				{
				this._dirtyColumns.Add(col);
				}
				}
            }
		}
		
				[XmlAttribute]
		[Bindable(true)]
		public bool LoadBootstrapCss 
		{
			get { return this._LoadBootstrapCss; }
			set 
			{
								if(this._LoadBootstrapCss != value)
				{
				this._LoadBootstrapCss = value;
				var col = this.tbl.Columns.SingleOrDefault(x=>x.Name=="LoadBootstrapCss");
				if(col != null && !_dirtyColumns.Any(x=>x.Name==col.Name) && _isLoaded)
				{
				this._dirtyColumns.Add(col);
				}
				}
            }
		}
		
				[XmlAttribute]
		[Bindable(true)]
		public string Template 
		{
			get { return this._Template; }
			set 
			{
								if(this._Template != value)
				{
				this._Template = value;
				var col = this.tbl.Columns.SingleOrDefault(x=>x.Name=="Template");
				if(col != null && !_dirtyColumns.Any(x=>x.Name==col.Name) && _isLoaded)
				{
				this._dirtyColumns.Add(col);
				}
				}
            }
		}
		
				[XmlAttribute]
		[Bindable(true)]
		public string SettingsButtonText 
		{
			get { return this._SettingsButtonText; }
			set 
			{
								if(this._SettingsButtonText != value)
				{
				this._SettingsButtonText = value;
				var col = this.tbl.Columns.SingleOrDefault(x=>x.Name=="SettingsButtonText");
				if(col != null && !_dirtyColumns.Any(x=>x.Name==col.Name) && _isLoaded)
				{
				this._dirtyColumns.Add(col);
				}
				}
            }
		}
		
				[XmlAttribute]
		[Bindable(true)]
		public string CookiePolicyHelpText 
		{
			get { return this._CookiePolicyHelpText; }
			set 
			{
								if(this._CookiePolicyHelpText != value)
				{
				this._CookiePolicyHelpText = value;
				var col = this.tbl.Columns.SingleOrDefault(x=>x.Name=="CookiePolicyHelpText");
				if(col != null && !_dirtyColumns.Any(x=>x.Name==col.Name) && _isLoaded)
				{
				this._dirtyColumns.Add(col);
				}
				}
            }
		}
		
				[XmlAttribute]
		[Bindable(true)]
		public string StrictlyNeccessaryCookieText 
		{
			get { return this._StrictlyNeccessaryCookieText; }
			set 
			{
								if(this._StrictlyNeccessaryCookieText != value)
				{
				this._StrictlyNeccessaryCookieText = value;
				var col = this.tbl.Columns.SingleOrDefault(x=>x.Name=="StrictlyNeccessaryCookieText");
				if(col != null && !_dirtyColumns.Any(x=>x.Name==col.Name) && _isLoaded)
				{
				this._dirtyColumns.Add(col);
				}
				}
            }
		}
		
				[XmlAttribute]
		[Bindable(true)]
		public string PerformanceCookieText 
		{
			get { return this._PerformanceCookieText; }
			set 
			{
								if(this._PerformanceCookieText != value)
				{
				this._PerformanceCookieText = value;
				var col = this.tbl.Columns.SingleOrDefault(x=>x.Name=="PerformanceCookieText");
				if(col != null && !_dirtyColumns.Any(x=>x.Name==col.Name) && _isLoaded)
				{
				this._dirtyColumns.Add(col);
				}
				}
            }
		}
		
				[XmlAttribute]
		[Bindable(true)]
		public string FunctionalCookieText 
		{
			get { return this._FunctionalCookieText; }
			set 
			{
								if(this._FunctionalCookieText != value)
				{
				this._FunctionalCookieText = value;
				var col = this.tbl.Columns.SingleOrDefault(x=>x.Name=="FunctionalCookieText");
				if(col != null && !_dirtyColumns.Any(x=>x.Name==col.Name) && _isLoaded)
				{
				this._dirtyColumns.Add(col);
				}
				}
            }
		}
		
				[XmlAttribute]
		[Bindable(true)]
		public string TargetingCookieText 
		{
			get { return this._TargetingCookieText; }
			set 
			{
								if(this._TargetingCookieText != value)
				{
				this._TargetingCookieText = value;
				var col = this.tbl.Columns.SingleOrDefault(x=>x.Name=="TargetingCookieText");
				if(col != null && !_dirtyColumns.Any(x=>x.Name==col.Name) && _isLoaded)
				{
				this._dirtyColumns.Add(col);
				}
				}
            }
		}
		
				[XmlAttribute]
		[Bindable(true)]
		public string GoogleAnalyticCode 
		{
			get { return this._GoogleAnalyticCode; }
			set 
			{
								if(this._GoogleAnalyticCode != value)
				{
				this._GoogleAnalyticCode = value;
				var col = this.tbl.Columns.SingleOrDefault(x=>x.Name=="GoogleAnalyticCode");
				if(col != null && !_dirtyColumns.Any(x=>x.Name==col.Name) && _isLoaded)
				{
				this._dirtyColumns.Add(col);
				}
				}
            }
		}
		
				[XmlAttribute]
		[Bindable(true)]
		public bool AutoAcceptCookiesByDefault 
		{
			get { return this._AutoAcceptCookiesByDefault; }
			set 
			{
								if(this._AutoAcceptCookiesByDefault != value)
				{
				this._AutoAcceptCookiesByDefault = value;
				var col = this.tbl.Columns.SingleOrDefault(x=>x.Name=="AutoAcceptCookiesByDefault");
				if(col != null && !_dirtyColumns.Any(x=>x.Name==col.Name) && _isLoaded)
				{
				this._dirtyColumns.Add(col);
				}
				}
            }
		}
		
				
		
		int _PortalSettingId;
        int _PortalId;
        int _NoticePositionId;
        string _Message;
        string _ContinueButtonText;
        int _CookieTypeId;
        int? _CookiePolicyTabId;
        string _CookiePolicyButtonText;
        bool _LoadBootstrapCss;
        string _Template;
        string _SettingsButtonText;
        string _CookiePolicyHelpText;
        string _StrictlyNeccessaryCookieText;
        string _PerformanceCookieText;
        string _FunctionalCookieText;
        string _TargetingCookieText;
        string _GoogleAnalyticCode;
        bool _AutoAcceptCookiesByDefault;
        public System.Data.Common.DbCommand GetUpdateCommand() {
			// In test mode a blank command from the provider is returned; otherwise the SQL is
			// built from this record's current values by the provider's query builder.
			if(TestMode)
                return _db.DataProvider.CreateCommand();
            return this.ToUpdateQuery(_db.Provider).GetCommand().ToDbCommand();
		}
		public System.Data.Common.DbCommand GetInsertCommand() {
			if(TestMode)
                return _db.DataProvider.CreateCommand();
            return this.ToInsertQuery(_db.Provider).GetCommand().ToDbCommand();
		}
		public System.Data.Common.DbCommand GetDeleteCommand() {
			if(TestMode)
                return _db.DataProvider.CreateCommand();
            return this.ToDeleteQuery(_db.Provider).GetCommand().ToDbCommand();
		}
        public void Update() {
			this.Update(_db.DataProvider);
		}
		public void Update(IDataProvider provider) {
		    // With nothing dirty no call reaches the repository; after a write the list is
		    // emptied, so a second Update is a no-op until another change.
		    if(this._dirtyColumns.Count>0) {
				_repo.Update(this, provider);
				_dirtyColumns.Clear();
			}
		}
		public void Add() {
			this.Add(_db.DataProvider);
		}
		public void Add(IDataProvider provider) {
			if(KeyValue()==null)
            {
                object newKey=   _repo.Add(this, provider);
                SetKeyValue(newKey);
            }
            else
                _repo.Add(this, provider);
                
			// After either branch the record is no longer new, so a following Save goes through
			// Update.
			this.SetIsNew(false);
		}
		public void Save() {
			this.Save(_db.DataProvider);
		}
		 public void Save(IDataProvider provider) {
		    // The choice depends only on _isNew: new records are inserted, others are updated, and
		    // then only if something is dirty.
		    if(_isNew) 
			    Add(provider);
		    else
			    Update(provider);
		}
		public void Delete(IDataProvider provider) {
            // Deletes the row whose key equals this record's PortalSettingId through the instance
            // repository.
            _repo.Delete(KeyValue());
		}

		public void Delete() {
			this.Delete(_db.DataProvider);
		}
        public static void Delete(Expression<Func<GDPRCookieConsentPortalSetting, bool>> expression) {
            // Removes every row matching the predicate through the default repository.
            GetRepo().DeleteMany(expression);
        }
        public void Load(IDataReader rdr) {
            Load(rdr, true);
        }

        public void Load(IDataReader rdr, bool closeReader) {
            // Reads only the reader's next row: with a row, its columns fill this object and it
            // becomes loaded and not new; with no row, IsLoaded is false and the fields keep their
            // values.
            if(rdr.Read())
           {

                try
                {
                    rdr.Load(this);
                    SetIsNew(false);
                    SetIsLoaded(true);
                }
                catch
                {
                    // On a failed fill the record is marked not loaded, the reader is disposed if
                    // asked, and the original exception is rethrown, so the dispose below is not
                    // reached on this path.
                    SetIsLoaded(false);
                    if(closeReader)
                        rdr.Dispose();
                    throw;
                }
            }else
                SetIsLoaded(false);
        
            if(closeReader)
                rdr.Dispose();
        }

        /// <summary>
        /// Direct casts from the stored ids; an id with no matching enum member still yields that
        /// numeric value rather than an error.
        /// </summary>
        public CookieType CookieType =>(CookieType) this.CookieTypeId;
	    
	    public CookieNoticePosition NoticePosition => (CookieNoticePosition) this.NoticePositionId;

	    /// <summary>
	    /// Joined with PortalSettingId to give one cache entry per settings row; for id 7 the key
	    /// is this prefix followed by 7.
	    /// </summary>
	    static string allCookiesCacheKey = "NDA_Cookie_Consent_";
	    public IList<GDPRCookieConsentPortalCookie> AllPortalCookies
	    {
	        get
	        {
	            var ret = DataCache.GetCache<IList<GDPRCookieConsentPortalCookie>>($"{allCookiesCacheKey}{this.PortalSettingId}");
	            if (ret == null)
	            {
		                // On a cache miss the related cookies are loaded, ordered by CookieTypeId
		                // then CookieName, and stored for 30 minutes from now; until that entry
		                // expires or is removed, later reads return the cached list, so cookie
		                // changes made meanwhile are not seen here.
		                ret = this.GDPRCookieConsentPortalCookies.OrderBy(x => x.CookieTypeId)
		                    .ThenBy(x => x.CookieName).ToList();
		                DataCache.SetCache($"{allCookiesCacheKey}{this.PortalSettingId}", ret, DateTime.Now.AddMinutes(30));

	            }

				    return ret;
	        }
	    }

	    public IList<GDPRCookieConsentPortalCookie> GetPortalCookies(CookieTypeEnum type)
	    {
		    // Filters the cached list in memory, so a cache hit makes no database call; the result
		    // is re-sorted by name alone and is a new list, so adding or removing items in it
		    // leaves the cached list unchanged.
		    return this.AllPortalCookies.Where(X => X.CookieType == type).OrderBy(x => x.CookieName).ToList();
	    }
    }
}
