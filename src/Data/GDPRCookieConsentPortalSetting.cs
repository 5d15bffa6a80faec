/*
 * Holds one portal's cookie consent settings row and reads and writes it through a SubSonic
 * repository, which is either a SQL-backed repository or one in-memory test repository shared by
 * the whole class. Static query methods build a fresh repository on each call, while each instance
 * picks its own repository once, in Init, from its connection string. Property setters record
 * changed columns only after the object is marked loaded, and Save inserts or updates according to
 * the new flag. Related cookie rows are queried by PortalSettingId, cached for thirty minutes per
 * setting id, and filtered by cookie type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using GalmeZa.External.SubSonic.Schema;
using GalmeZa.External.SubSonic.DataProviders;
using System.Data.Common;
using System.Linq.Expressions;
using GalmeZa.External.SubSonic.Extensions;
using GalmeZa.External.SubSonic.Repository;
namespace GalmeZa.Data{
        /// <summary>
        /// This is an ActiveRecord class which wraps the NDA_Cookie_Consent_GDPRCookieConsentPortalSetting table.
        /// </summary>
        public class GDPRCookieConsentPortalSetting: IActiveRecord
        {
        
        #region Built-in testing
        /// <summary>
        /// One static in-memory repository serves every instance and static call running in test
        /// mode, so items added by Setup are visible to all of them until ResetTestRepo replaces
        /// it.
        /// </summary>
        static TestRepository<GDPRCookieConsentPortalSetting> _testRepo;
        

        /// <summary>
        /// Creates the shared test repository lazily, only when none exists, so repeated calls keep
        /// items that were already added.
        /// </summary>
        static void SetTestRepo(){
            _testRepo = _testRepo ?? new TestRepository<GDPRCookieConsentPortalSetting>(new SiteSqlServerDB());
        }
        /// <summary>
        /// Nulls the field first so SetTestRepo builds a fresh, empty repository instead of keeping
        /// the existing one.
        /// </summary>
        public static void ResetTestRepo(){
            _testRepo = null;
            SetTestRepo();
        }
        /// <summary>
        /// Adds every item of the list to the shared test repository, after the existing items;
        /// nothing is removed first, so calling it twice doubles the data unless ResetTestRepo runs
        /// in between.
        /// </summary>
        public static void Setup(List<GDPRCookieConsentPortalSetting> testlist){
            SetTestRepo();
            foreach (GDPRCookieConsentPortalSetting item in testlist) {
                _testRepo._items.Add(item);
            }
        }

        public static void Setup(GDPRCookieConsentPortalSetting item)
        {
            SetTestRepo();
                _testRepo._items.Add(item);

        }
        /// <summary>
        /// Adds the given number of default-constructed records; zero or a negative count adds
        /// nothing, because the loop body never runs.
        /// </summary>
        public static void Setup(int testItems) {
            SetTestRepo();
            for(int i = 0; i < testItems; i++){
                    var item = new GDPRCookieConsentPortalSetting();
                    _testRepo._items.Add(item);
                }
        }
        #endregion
        
        #region Variable Declarations
        
        /// <summary>
        /// True until Add succeeds or a load marks the row as existing; Save reads it to choose
        /// between insert and update.
        /// </summary>
        bool _isNew;
        /// <summary>
        /// Gates dirty tracking: setters add a column to _dirtyColumns only while this is true, so
        /// values assigned to a fresh record are never listed as dirty.
        /// </summary>
        bool _isLoaded;
        /// <summary>
        /// Holds each changed column at most once; Update runs only when this is non-empty and
        /// clears it after writing.
        /// </summary>
        List<IColumn> _dirtyColumns;
        /// <summary>
        /// Chosen once in Init and used by every instance operation, so an instance keeps talking
        /// to the same store for its whole life.
        /// </summary>
        private IRepository<GDPRCookieConsentPortalSetting> _repo;
        /// <summary>
        /// Schema of the mapped table, read from the repository; setters look columns up here by
        /// name.
        /// </summary>
        private ITable tbl;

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

        public bool IsNew()
        {
            return _isNew;
        }

        public void SetIsLoaded(bool isLoaded)
        {
            _isLoaded = isLoaded;
            if (isLoaded) {
            }
        }

        public void SetIsNew(bool isNew)
        {
            _isNew = isNew;
        }

        public bool IsLoaded()
        {
            return _isLoaded;
        }

        public bool IsDirty()
        {
            // Relies on Init having created the list; every constructor calls Init, so it is never
            // null on a constructed object.
            return _dirtyColumns.Count > 0;
        }

        public List<IColumn> GetDirtyColumns()
        {
            return _dirtyColumns;
        }

        SiteSqlServerDB _db;

        /// <summary>
        /// Set by Init when the connection string is exactly "test", compared ignoring case; in
        /// that mode the command builders return empty commands and the repository is the in-memory
        /// one.
        /// </summary>
        public bool TestMode = false;

        public GDPRCookieConsentPortalSetting(string connectionString, string providerName){
            _db = new SiteSqlServerDB(connectionString,providerName); 
            
            
            Init();
        }
        
        /// <summary>
        /// Runs from every constructor: decides test mode, creates the empty dirty list, picks the
        /// repository, reads the table schema and marks the record new. The repository has to be
        /// assigned before tbl, because the schema comes from it.
        /// </summary>
        private void Init() {
            TestMode = _db.DataProvider.ConnectionString.Equals("test",StringComparison.InvariantCultureIgnoreCase);
            _dirtyColumns = new List<IColumn>();

            if (TestMode) {
                SetTestRepo();
                _repo = _testRepo;
            }else
                _repo = new SubSonicRepository<GDPRCookieConsentPortalSetting>(_db);

            // Setters need this schema; it is ready before any property can be assigned.
            tbl = _repo.GetTable();
            
            SetIsNew(true);    
        }
        
        public GDPRCookieConsentPortalSetting() {
            _db = new SiteSqlServerDB();
            Init();
        }

        public IList<IColumn> Columns {
            get {
                return tbl.Columns;
            }
        }

        /// <summary>
        /// Chains to the default constructor so Init runs first, then fills this object's fields
        /// from the first row matching the expression. The repository's answer sets the loaded
        /// flag, which decides whether later setter calls are tracked as dirty.
        /// </summary>
        public GDPRCookieConsentPortalSetting(Expression<Func<GDPRCookieConsentPortalSetting, bool>> expression)
            : this() {
            SetIsLoaded(_repo.Load(this, expression));
        }
        
        
        /// <summary>
        /// An empty or null connection string falls back to the default database, and the
        /// providerName is then ignored. The database object's own test-mode flag picks the shared
        /// in-memory repository; otherwise a new SQL repository is built on every call.
        /// </summary>
        internal static IRepository<GDPRCookieConsentPortalSetting> GetRepo(string connectionString, string providerName) {
            SiteSqlServerDB db;
            if (String.IsNullOrEmpty(connectionString))
                db = new SiteSqlServerDB();
            else
                db = new SiteSqlServerDB(connectionString, providerName);
            
            IRepository<GDPRCookieConsentPortalSetting> repo;
            if (db.TestMode) {
                SetTestRepo();
                repo = _testRepo;
            } else
                repo = new SubSonicRepository<GDPRCookieConsentPortalSetting>(db);
            return repo;
        }
        internal static IRepository<GDPRCookieConsentPortalSetting> GetRepo() {
            return GetRepo("", "");
        }

        /// <summary>
        /// Returns the first match, or null when nothing matches. A returned record is marked
        /// loaded and not new, so later property changes are tracked and Save updates it instead of
        /// inserting it.
        /// </summary>
        public static GDPRCookieConsentPortalSetting SingleOrDefault(Expression<Func<GDPRCookieConsentPortalSetting, bool>> expression)
        {
            var repo = GetRepo();
            var results = repo.Find(expression);
            GDPRCookieConsentPortalSetting single = null;
            if (results.Count() > 0)
            {
                single = results.ToList()[0];
                single.SetIsLoaded(true);
                single.SetIsNew(false);
            }
            return single;
        }

        /// <summary>
        /// Same as the default-database overload, but queries the database given by the connection
        /// string and provider; an empty connection string still uses the default database.
        /// </summary>
        public static GDPRCookieConsentPortalSetting SingleOrDefault(Expression<Func<GDPRCookieConsentPortalSetting, bool>> expression, string connectionString, string providerName)
        {
            var repo = GetRepo(connectionString, providerName);
            var results = repo.Find(expression);
            GDPRCookieConsentPortalSetting single = null;
            if (results.Count() > 0)
            {
                single = results.ToList()[0];
                single.SetIsLoaded(true);
                single.SetIsNew(false);
            }
            return single;
        }

        /// <summary>
        /// Evaluates the predicate with Any over the whole queryable table, so the provider can
        /// translate it into a single existence query instead of loading rows.
        /// </summary>
        public static bool Exists(Expression<Func<GDPRCookieConsentPortalSetting, bool>> expression, string connectionString, string providerName) {
            return GDPRCookieConsentPortalSetting.All(connectionString,providerName).Any<GDPRCookieConsentPortalSetting>(expression);
        }
        
		
		public static bool Exists(Expression<Func<GDPRCookieConsentPortalSetting, bool>> expression) {
            return GDPRCookieConsentPortalSetting.All().Any<GDPRCookieConsentPortalSetting>(expression);
        }

        /// <summary>
        /// Materializes the matching rows into a list at once; unlike SingleOrDefault, it does not
        /// change the loaded or new flags of the returned records.
        /// </summary>
        public static IList<GDPRCookieConsentPortalSetting> Find(Expression<Func<GDPRCookieConsentPortalSetting, bool>> expression)
        {
            var repo = GetRepo();
            return repo.Find(expression).ToList();
        }

        public static IList<GDPRCookieConsentPortalSetting> Find(Expression<Func<GDPRCookieConsentPortalSetting, bool>> expression, string connectionString, string providerName)
        {
            var repo = GetRepo(connectionString, providerName);
            return repo.Find(expression).ToList();
        }

        /// <summary>
        /// Returns a deferred query, so nothing is read until it is enumerated or further composed.
        /// </summary>
        public static IQueryable<GDPRCookieConsentPortalSetting> All(string connectionString, string providerName) {
            return GetRepo(connectionString, providerName).GetAll();
        }

        public static IQueryable<GDPRCookieConsentPortalSetting> All() {
            return GetRepo().GetAll();
        }

        /// <summary>
        /// Passes the sort expression, zero-based or one-based page index and page size straight to
        /// the repository; how pages are counted is decided there.
        /// </summary>
        public static PagedList<GDPRCookieConsentPortalSetting> GetPaged(string sortBy, int pageIndex, int pageSize, string connectionString, string providerName) {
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

        #region Props
        
          
        /// <summary>
        /// Every setter follows one pattern: an unchanged value does nothing; a changed value is
        /// stored, and its column is added to _dirtyColumns only if the table has a column of that
        /// name, it is not yet listed and the record is loaded. For example, setting
        /// PortalSettingId from 3 to 4 on a loaded record lists the column once, and setting it to
        /// 5 afterwards adds nothing more.
        /// </summary>
        public int PortalSettingId
        {
	        get
	        {
		        return this._PortalSettingId;
	        }
	        set
	        {
		        if(this._PortalSettingId != value){
		            this._PortalSettingId = value;
		            IColumn col = this.tbl.Columns.SingleOrDefault(x => x.Name == "PortalSettingId");
		            if(col != null){
		                if(!this._dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) {
		                    this._dirtyColumns.Add(col);
                        }
		            }
		        }
	        }
        }
	      
        public int PortalId
        {
	        get
	        {
		        return this._PortalId;
	        }
	        set
	        {
		        if(this._PortalId != value){
		            this._PortalId = value;
		            IColumn col = this.tbl.Columns.SingleOrDefault(x => x.Name == "PortalId");
		            if(col != null){
		                if(!this._dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) {
		                    this._dirtyColumns.Add(col);
                        }
		            }
		        }
	        }
        }
	      
        public int NoticePositionId
        {
	        get
	        {
		        return this._NoticePositionId;
	        }
	        set
	        {
		        if(this._NoticePositionId != value){
		            this._NoticePositionId = value;
		            IColumn col = this.tbl.Columns.SingleOrDefault(x => x.Name == "NoticePositionId");
		            if(col != null){
		                if(!this._dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) {
		                    this._dirtyColumns.Add(col);
                        }
		            }
		        }
	        }
        }
	      
        public string Message
        {
	        get
	        {
		        return this._Message;
	        }
	        set
	        {
		        // Strings compare by value with !=, so assigning an equal string, or null over
		        // null, leaves the column clean.
		        if(this._Message != value){
		            this._Message = value;
		            IColumn col = this.tbl.Columns.SingleOrDefault(x => x.Name == "Message");
		            if(col != null){
		                if(!this._dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) {
		                    this._dirtyColumns.Add(col);
                        }
		            }
		        }
	        }
        }
	      
        public string ContinueButtonText
        {
	        get
	        {
		        return this._ContinueButtonText;
	        }
	        set
	        {
		        if(this._ContinueButtonText != value){
		            this._ContinueButtonText = value;
		            IColumn col = this.tbl.Columns.SingleOrDefault(x => x.Name == "ContinueButtonText");
		            if(col != null){
		                if(!this._dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) {
		                    this._dirtyColumns.Add(col);
                        }
		            }
		        }
	        }
        }
	      
        public int CookieTypeId
        {
	        get
	        {
		        return this._CookieTypeId;
	        }
	        set
	        {
		        if(this._CookieTypeId != value){
		            this._CookieTypeId = value;
		            IColumn col = this.tbl.Columns.SingleOrDefault(x => x.Name == "CookieTypeId");
		            if(col != null){
		                if(!this._dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) {
		                    this._dirtyColumns.Add(col);
                        }
		            }
		        }
	        }
        }
	      
        /// <summary>
        /// Nullable: a change between null and a number counts as a change, since lifted != treats
        /// null and any number as unequal.
        /// </summary>
        public int? CookiePolicyTabId
        {
	        get
	        {
		        return this._CookiePolicyTabId;
	        }
	        set
	        {
		        if(this._CookiePolicyTabId != value){
		            this._CookiePolicyTabId = value;
		            IColumn col = this.tbl.Columns.SingleOrDefault(x => x.Name == "CookiePolicyTabId");
		            if(col != null){
		                if(!this._dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) {
		                    this._dirtyColumns.Add(col);
                        }
		            }
		        }
	        }
        }
	      
        public string CookiePolicyButtonText
        {
	        get
	        {
		        return this._CookiePolicyButtonText;
	        }
	        set
	        {
		        if(this._CookiePolicyButtonText != value){
		            this._CookiePolicyButtonText = value;
		            IColumn col = this.tbl.Columns.SingleOrDefault(x => x.Name == "CookiePolicyButtonText");
		            if(col != null){
		                if(!this._dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) {
		                    this._dirtyColumns.Add(col);
                        }
		            }
		        }
	        }
        }
	      
        public bool LoadBootstrapCss
        {
	        get
	        {
		        return this._LoadBootstrapCss;
	        }
	        set
	        {
		        if(this._LoadBootstrapCss != value){
		            this._LoadBootstrapCss = value;
		            IColumn col = this.tbl.Columns.SingleOrDefault(x => x.Name == "LoadBootstrapCss");
		            if(col != null){
		                if(!this._dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) {
		                    this._dirtyColumns.Add(col);
                        }
		            }
		        }
	        }
        }
	      
        public string Template
        {
	        get
	        {
		        return this._Template;
	        }
	        set
	        {
		        if(this._Template != value){
		            this._Template = value;
		            IColumn col = this.tbl.Columns.SingleOrDefault(x => x.Name == "Template");
		            if(col != null){
		                if(!this._dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) {
		                    this._dirtyColumns.Add(col);
                        }
		            }
		        }
	        }
        }
	      
        public string SettingsButtonText
        {
	        get
	        {
		        return this._SettingsButtonText;
	        }
	        set
	        {
		        if(this._SettingsButtonText != value){
		            this._SettingsButtonText = value;
		            IColumn col = this.tbl.Columns.SingleOrDefault(x => x.Name == "SettingsButtonText");
		            if(col != null){
		                if(!this._dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) {
		                    this._dirtyColumns.Add(col);
                        }
		            }
		        }
	        }
        }
	      
        public string CookiePolicyHelpText
        {
	        get
	        {
		        return this._CookiePolicyHelpText;
	        }
	        set
	        {
		        if(this._CookiePolicyHelpText != value){
		            this._CookiePolicyHelpText = value;
		            IColumn col = this.tbl.Columns.SingleOrDefault(x => x.Name == "CookiePolicyHelpText");
		            if(col != null){
		                if(!this._dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) {
		                    this._dirtyColumns.Add(col);
                        }
		            }
		        }
	        }
        }
	      
        public string StrictlyNeccessaryCookieText
        {
	        get
	        {
		        return this._StrictlyNeccessaryCookieText;
	        }
	        set
	        {
		        if(this._StrictlyNeccessaryCookieText != value){
		            this._StrictlyNeccessaryCookieText = value;
		            IColumn col = this.tbl.Columns.SingleOrDefault(x => x.Name == "StrictlyNeccessaryCookieText");
		            if(col != null){
		                if(!this._dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) {
		                    this._dirtyColumns.Add(col);
                        }
		            }
		        }
	        }
        }
	      
        public string PerformanceCookieText
        {
	        get
	        {
		        return this._PerformanceCookieText;
	        }
	        set
	        {
		        if(this._PerformanceCookieText != value){
		            this._PerformanceCookieText = value;
		            IColumn col = this.tbl.Columns.SingleOrDefault(x => x.Name == "PerformanceCookieText");
		            if(col != null){
		                if(!this._dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) {
		                    this._dirtyColumns.Add(col);
                        }
		            }
		        }
	        }
        }
	      
        public string FunctionalCookieText
        {
	        get
	        {
		        return this._FunctionalCookieText;
	        }
	        set
	        {
		        if(this._FunctionalCookieText != value){
		            this._FunctionalCookieText = value;
		            IColumn col = this.tbl.Columns.SingleOrDefault(x => x.Name == "FunctionalCookieText");
		            if(col != null){
		                if(!this._dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) {
		                    this._dirtyColumns.Add(col);
                        }
		            }
		        }
	        }
        }
	      
        public string TargetingCookieText
        {
	        get
	        {
		        return this._TargetingCookieText;
	        }
	        set
	        {
		        if(this._TargetingCookieText != value){
		            this._TargetingCookieText = value;
		            IColumn col = this.tbl.Columns.SingleOrDefault(x => x.Name == "TargetingCookieText");
		            if(col != null){
		                if(!this._dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) {
		                    this._dirtyColumns.Add(col);
                        }
		            }
		        }
	        }
        }
	      
        public string GoogleAnalyticCode
        {
	        get
	        {
		        return this._GoogleAnalyticCode;
	        }
	        set
	        {
		        if(this._GoogleAnalyticCode != value){
		            this._GoogleAnalyticCode = value;
		            IColumn col = this.tbl.Columns.SingleOrDefault(x => x.Name == "GoogleAnalyticCode");
		            if(col != null){
		                if(!this._dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) {
		                    this._dirtyColumns.Add(col);
                        }
		            }
		        }
	        }
        }
	      
        public bool AutoAcceptCookiesByDefault
        {
	        get
	        {
		        return this._AutoAcceptCookiesByDefault;
	        }
	        set
	        {
		        if(this._AutoAcceptCookiesByDefault != value){
		            this._AutoAcceptCookiesByDefault = value;
		            IColumn col = this.tbl.Columns.SingleOrDefault(x => x.Name == "AutoAcceptCookiesByDefault");
		            if(col != null){
		                if(!this._dirtyColumns.Any(x => x.Name == col.Name) && _isLoaded) {
		                    this._dirtyColumns.Add(col);
                        }
		            }
		        }
	        }
        }
	    
	    #endregion
    
	    #region Conditional Props 

	    #region Saving/Loading

        /// <summary>
        /// In test mode returns a blank command from the provider instead of generated SQL, so
        /// callers get a command object without touching the schema-based query builder.
        /// </summary>
        public DbCommand GetUpdateCommand() {
            return TestMode ? _db.DataProvider.CreateCommand() : this.ToUpdateQuery(_db.Provider).GetCommand().ToDbCommand();
        }

        public DbCommand GetInsertCommand() {
            return TestMode ? _db.DataProvider.CreateCommand() : this.ToInsertQuery(_db.Provider).GetCommand().ToDbCommand();
        }

        public DbCommand GetDeleteCommand() {
            return TestMode ? _db.DataProvider.CreateCommand() : this.ToDeleteQuery(_db.Provider).GetCommand().ToDbCommand();
        }

        /// <summary>
        /// Writes through this instance's own database provider; see the overload for when anything
        /// is written.
        /// </summary>
        public void Update()
        {
            Update(_db.DataProvider);
        }

        /// <summary>
        /// Only an object with tracked changes is written: a record that was never marked loaded
        /// has an empty dirty list, so this returns without a database call. The list is cleared
        /// only after the repository call returns, so an exception leaves the changes listed for a
        /// retry.
        /// </summary>
        public void Update(IDataProvider provider)
        {
           if(_dirtyColumns.Count > 0 ) {
				 _repo.Update(this, provider);
                 _dirtyColumns.Clear();
           }
        }        

        public void Add()
        {
            Add(_db.DataProvider);
        }

        /// <summary>
        /// Inserts this record through the repository. If the key reads as null, the value returned
        /// by the insert is stored back as the key through SetKeyValue.
        /// </summary>
        public void Add(IDataProvider provider) {

			object keyValue = this.KeyValue();

			if (keyValue == null) {
				object newKeyValue = _repo.Add(this, provider);
				this.SetKeyValue(newKeyValue);
			} else {
				_repo.Add(this, provider);
			}
            // Reached only when the insert did not throw; from now on Save takes the Update path.
            SetIsNew(false);
        }        
        

        public void Save()
        {
            Save(_db.DataProvider);
        }

        /// <summary>
        /// Dispatches on the new flag alone, not on the key value: a record built with a
        /// constructor stays new until Add runs or a load clears the flag.
        /// </summary>
        public void Save(IDataProvider provider) {
            if (_isNew)
                Add(provider);
            else
                Update(provider);
        }

        /// <summary>
        /// Deletes by the current PortalSettingId through this instance's repository.
        /// </summary>
        public void Delete(IDataProvider provider) {
            _repo.Delete(KeyValue());
        }

        public void Delete() {
            this.Delete(_db.DataProvider);
        }

        /// <summary>
        /// Removes every row matching the predicate through the default-database repository,
        /// without loading the records first.
        /// </summary>
        public static void Delete(Expression<Func<GDPRCookieConsentPortalSetting, bool>> expression) {
            var repo = GetRepo();
            repo.DeleteMany(expression);
        }
        #endregion 
        #region ' Load from reader '

        /// <summary>
        /// Convenience overload that always disposes the reader once it has been read.
        /// </summary>
        public void Load(IDataReader rdr) {
			Load(rdr, true);
		}

		/// <summary>
		/// Reads only the first row of the reader. A successful map marks the record loaded and not
		/// new; no row marks it not loaded and leaves the new flag as it was. On a mapping error
		/// the loaded flag is cleared, the reader is disposed if requested, and the exception is
		/// rethrown.
		/// </summary>
		public void Load(IDataReader rdr, bool closeReader) {
			if (rdr.Read()) {
				try {
                    rdr.Load(this);
                    SetIsNew(false);
                    SetIsLoaded(true);
				} catch {
                    SetIsLoaded(false);
					if(closeReader)
						rdr.Dispose();
					throw;
				}
			} else {
                SetIsLoaded(false);
            }
			
            // Disposal happens after both the found and the empty case; the error path disposes
            // before rethrowing, because this line is then skipped.
            if(closeReader)
				rdr.Dispose();
		}
        #endregion
        #endregion

	#region Helpers
      public string KeyName()
      {
          return "PortalSettingId";
      }
      /// <summary>
      /// Boxes the int key; an unsaved record yields 0 here, the default value of the field.
      /// </summary>
      public object KeyValue()
      {
          return this.PortalSettingId;
      }
      /// <summary>
      /// Ignores null and DBNull. Any other value is converted to int and set through the public
      /// PortalSettingId property found by name with reflection, so the setter runs; for example, a
      /// decimal 12 coming back from an insert becomes the int 12.
      /// </summary>
      public void SetKeyValue(object value)
      {
          if (value != null && value != DBNull.Value)
          {
              var v = value.ChangeTypeTo<int>();
              this.GetType().GetProperty(this.KeyName()).SetValue(this, v, null);
          }
      }
      public override string ToString()
      {
          return this.Message.ToString();
      }
      /// <summary>
      /// Records of exactly this type are equal when their keys are equal, whatever their other
      /// fields hold, so two records with PortalSettingId 7 compare equal. Any other object falls
      /// back to reference equality.
      /// </summary>
      public override bool Equals(object obj)
      {
          if(obj != null && obj.GetType() == typeof(GDPRCookieConsentPortalSetting))
          {
              GDPRCookieConsentPortalSetting compare = (GDPRCookieConsentPortalSetting)obj;
              return object.Equals(compare.KeyValue(), this.KeyValue());
          }
          else
          {
              return base.Equals(obj);
          }
      }
      /// <summary>
      /// Uses the key itself as the hash, which matches Equals: records with equal keys get equal
      /// hashes.
      /// </summary>
      public override int GetHashCode()
      {
          return this.PortalSettingId;
      }

        #endregion
        
    #region Enums
    #region Enum Conversions

        /// <summary>
        /// Uses Message as the record's display text, the same value ToString returns.
        /// </summary>
        public string DescriptorValue()
        {
            return this.Message.ToString();
        }

        public string DescriptorColumn()
        {
            return "Message";
        }
        public static string GetKeyColumn()
        {
            return "PortalSettingId";
        }
        public static string GetDescriptorColumn()
        {
            return "Message";
        }

        #endregion

    #endregion
    
	#region Typed Columns
        /// <summary>
        /// Builds a new deferred query on each access, filtered to cookies whose PortalSettingId
        /// equals this record's id. It uses the cookie class's default repository, not this
        /// instance's connection.
        /// </summary>
        public IQueryable<GDPRCookieConsentPortalCookie> GDPRCookieConsentPortalCookies {
            get {
                var repo = GDPRCookieConsentPortalCookie.GetRepo();
                return repo.GetAll().Where(items => items.PortalSettingId == this._PortalSettingId);
            }
        }

        #region ' Cache Keys '
        /// <summary>
        /// Prefix for the per-setting cache entry; the setting id is appended to it in
        /// AllPortalCookies.
        /// </summary>
        static string allCookiesCacheKey = "NDA_Cookie_Consent_";
        #endregion ' Cache Keys '
        #endregion
        
        /// <summary>
        /// A direct cast of the stored integer, so a number without a named enum member still
        /// produces a value and does not throw.
        /// </summary>
        public CookieType CookieType
        {
            get
            {
                return (CookieType)this.CookieTypeId;
            }
        }
        public CookieNoticePosition NoticePosition
        {
            get
            {
                return (CookieNoticePosition)this.NoticePositionId;
            }
        }

        /// <summary>
        /// Returns all available cookies for this portal.
        /// </summary>
        public IList<GDPRCookieConsentPortalCookie> AllPortalCookies {
            get {
                // For example, PortalSettingId 5 gives the key "NDA_Cookie_Consent_5", so every
                // setting row has its own cache entry.
                var cacheKey = $"{allCookiesCacheKey}{PortalSettingId}";
                IList<GDPRCookieConsentPortalCookie> AvailableCookies = DotNetNuke.Common.Utilities.DataCache.GetCache<IList<GDPRCookieConsentPortalCookie>>(cacheKey);
                // On a cache miss the cookies are loaded sorted by type id and then by name, and
                // stored with an absolute expiry thirty minutes from now; until then, changes to
                // the cookie rows are not seen through this property.
                if (AvailableCookies == null) {
                    AvailableCookies = GDPRCookieConsentPortalCookies.OrderBy(x => x.CookieTypeId).ThenBy(x => x.CookieName).ToList();
                    DotNetNuke.Common.Utilities.DataCache.SetCache(cacheKey, AvailableCookies, DateTime.Now.AddMinutes(30));
                }
                return AvailableCookies;
            }
        }
        /// <summary>
        /// Returns the cookies of the given type for this portal.
        /// </summary>
        /// <param name="type">Cookie type to retrieve from whole portal available cookies (GDPRCookieConsentPortalCookie)</param>
        public IList<GDPRCookieConsentPortalCookie> GetPortalCookies(CookieTypeEnum type) {
            // Filters the cached list in memory and sorts the result by name, returning a new
            // list, so the cached list itself is left unchanged.
            return AllPortalCookies.Where(X => X.CookieType == type).OrderBy(x => x.CookieName).ToList();
        }
    }
}
