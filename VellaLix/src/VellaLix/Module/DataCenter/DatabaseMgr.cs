/*
 * Keeps the program's local state in one password-protected Jet (.mdb) file. The state covers
 * saved logins, call history, schedules, enterprise contacts and groups, room and camera
 * configuration, and several one-row settings tables (server address, proxy, auto-recall, server
 * route, customer config). The constructor builds the connection string and queues init on a
 * dedicated Handler thread; init creates the file and every missing table, and seeds the one-row
 * tables with a default row. Many public methods queue a matching *_priv method on that thread and
 * return results through IDatabaseMgrCallbacks. The rest run their SQL at once on the caller's
 * thread. Every operation opens its own short-lived OleDb connection, and failures are logged
 * through log4net instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;

using ADODB;
using ADOX;
using System.Data.OleDb;
using System.Management;

using VellaLix.Service.Types;
using VellaLix.Utils.Common;

using DataTypeEnum = ADOX.DataTypeEnum;


namespace VellaLix.Module.DataCenter {
    /// <summary>
    /// Implements IDatabaseMgr with no cached schema or rows. Table and row existence are checked
    /// by a fresh query each time they matter. The only shared state is the file path, connection
    /// string, handler and callback sink set in the constructor, so any method can run against a
    /// file that another method has just changed.
    /// </summary>
    class DatabaseMgr : IDatabaseMgr {

        /// <summary>
        /// Full path of the database file: appDataPath, a backslash and desk.mdb. Every create*
        /// method tests it with File.Exists before it looks at tables.
        /// </summary>
        private string mDBFile;
        /// <summary>
        /// Database password inserted into connectionString. Catalog.Create receives the same
        /// string, so a file created here carries this password and later opens only with a
        /// connection string that holds the same value.
        /// </summary>
        private string dbPassword;
        /// <summary>
        /// Jet 4.0 OLE DB connection string shared by every ADOX, ADODB and OleDb call in the
        /// class. It is built once in the constructor and never changed, and no connection is kept
        /// open between calls.
        /// </summary>
        private string connectionString;
        /// <summary>
        /// Worker that runs the queued *_priv operations one at a time on its own thread. shutdown
        /// sets it to null, and every method that queues work dereferences it.
        /// </summary>
        private Handler mHandler;
        /// <summary>
        /// Receives the results of the asynchronous getters (login users, one login, call records,
        /// schedules). The *_priv methods call it directly, so callbacks arrive on the handler
        /// thread, not on the thread that asked.
        /// </summary>
        private IDatabaseMgrCallbacks mCallbacks;

        /// <summary>
        /// appDataPath must not be null: EndsWith is called on it before any field is set, so a
        /// null path throws out of the constructor. The callback sink is stored as given and is
        /// used only when a queued getter finishes.
        /// </summary>
        public DatabaseMgr(IDatabaseMgrCallbacks galvelioObServer, string appDataPath) {
            // A folder path with no trailing backslash gets one, so desk.mdb always becomes a file
            // inside the folder instead of being appended to the folder's own name.
            if (!appDataPath.EndsWith("\\"))
                appDataPath += "\\";
            // The file name is fixed, so two instances given the same folder work on the same
            // database file.
            mDBFile  = appDataPath + "desk.mdb";
            dbPassword = "DB_PASSWORD_PLACEHOLDER";
            // Data Source and the database password are the only variable parts. Both are fixed
            // for the object's lifetime, so every later call opens exactly this file.
            connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mDBFile + ";Jet OLEDB:Database password=" + dbPassword;

            mCallbacks = galvelioObServer;
            // The handler must exist before init is queued on it. Its thread name comes from the
            // static THREAD_NAME field, which is initialised before any instance is built.
            mHandler = new Handler(THREAD_NAME);

            // init is queued, not called, so the constructor returns before the file or any table
            // exists. Methods that run on the caller's thread and are called straight after
            // construction can therefore find tables missing. Their errors are only logged.
            mHandler.postAction(() => {
                init();
            });
        }

        /// <summary>
        /// Runs once on the handler thread. Each create* call checks for its own table and leaves
        /// an existing one as it is, so starting against an existing file only adds the tables that
        /// are missing. Seeding inside some creators (version, notification floor, server address,
        /// proxy, auto-recall, server route) writes to the table that creator has just made, so
        /// each seed depends only on its own table. createCustomerConfigTable is not called here;
        /// that table appears on the first updateCustomerConfig.
        /// </summary>
        void init() {
            //do create database
            createAccessDb(mDBFile);

            // version
            createVersionTable();
            // server address
            createServerAddressTable();
            // utility
            createUtilityTable();
            // users
            createUsersTable();
            // call history
            createUserCallHistory();
            // Besides creating the schedule table, this call checks an existing one for the
            // meetingType column and may queue a rebuild. That rebuild runs after init has
            // finished.
            createUserScheduleTable();
            // app settings
            createAppSettingsTable();
            // contacts' info
            createContactsDataTable();
            // contacts' groups' info
            createContactsGroupDataTable();
            // contacts' version
            createContactsVersionTable();

            //Galvelio Room Config
            createGalvelioRoomConfigTable();
            //Local Proxy Table
            createPorxyTable();
            //Cmaera preset
            createCameraPresetTable();

            //V4 galvelio table
            //Camera Setting Param
            createCameraSettingTable();
            //Camera AutoSwitch
            createCameraAutoSwitchTable();
            //自动重连
            createAutoRecallTable();

            // Last creator. Its seed row holds the JSON of a default DBServerRouteConfig, so
            // getServerRouteInfo has a row to read from the start.
            createServerRouteTable();
        }

        /// <summary>
        /// Stops the handler and drops the reference. Methods that queue work use mHandler
        /// directly, so they must not be called after this. The methods that run SQL on the
        /// caller's thread never touch the handler and keep working.
        /// </summary>
        public void shutdown() {
            if (mHandler != null) {
                mHandler.shutdown();
                mHandler = null;
            }
        }

        /// <summary>
        /// Doubles every single quote so a value can sit inside a '...' SQL literal: it's becomes
        /// it''s. Null stays null, and C# string concatenation turns null into nothing, so a null
        /// field ends up as the empty literal ''. Only values go through this; table and column
        /// names are concatenated as they are.
        /// </summary>
        private static string escapeSql(string value) {
            return value == null ? null : value.Replace("'", "''");
        }


       

        /// <summary>
        /// Creates the one-column proxy table and seeds it with a single row holding the ToString
        /// text of a default DBProxyInfo. Later calls to updateProxyInfo without isDefault rewrite
        /// that column in every row with no WHERE clause, which gives one value only while the
        /// table keeps exactly this one row. The single column is also the primary key.
        /// </summary>
        private void createPorxyTable()
       {
            try
            {

            // The Catalog is used in two ways: to create the file if it is missing, and, once
            // given an open connection, to append the new table definition.
            Catalog cat = new Catalog();

            // Repeats the file check from createAccessDb, so this creator also works on its own.
            // If the file appeared in between, Create is skipped. A Create failure is logged and
            // the method goes on to the table check.
            if (!File.Exists(mDBFile))
            {
                // create access database
                try
                {
                    cat.Create(connectionString);
                }
                catch (Exception e)
                {
                    log.Error("create access database failure: " + e);
                }
            }


            // Only a missing table is created. An existing table keeps whatever rows and columns
            // it has, and its seed row is not written again.
            if (!IsTableExisting(proxyTableName))
            {

                // ADOX needs an open ADODB connection as its ActiveConnection before Tables.Append
                // can write a new table definition into the file.
                Connection cn = new Connection();
                cn.Open(connectionString, null, null, -1);
                cat.ActiveConnection = cn;

                ADOX.Table tbl = new ADOX.Table();

                tbl.Name = proxyTableName;

                // The proxy text is both the only column and the key. No DefinedSize is set, so
                // the column is appended with size 0.
                ADOX.Column col1 = new ADOX.Column();
                col1.Name = "proxy";
                col1.Type = DataTypeEnum.adVarWChar;

                // append to the columns collection
                tbl.Columns.Append(col1, col1.Type, 0);

                // set the first column to the primary key
                tbl.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, col1, null, null);

                // The table is written to the file here. The column and key definitions above
                // exist only in memory until this call.
                cat.Tables.Append(tbl);

                // The ADODB connection is closed before seeding, because updateProxyInfo opens its
                // own OleDb connection to the same file.
                cn.Close();

                    // Runs on the current thread (the handler thread during init), so the seed row
                    // exists as soon as this creator returns. isDefault true selects the INSERT
                    // branch; every later call should pass false.
                    updateProxyInfo(new DBProxyInfo().ToString(), true);

            }
        }
        catch (Exception e)
        {
            log.Error("create utility table failure: ex" + e);
        }

    }




        /// <summary>
        /// Creates an empty, password-protected .mdb when the file is missing and does nothing when
        /// it exists. Catalog.Create leaves its connection open as ActiveConnection, so that
        /// connection is closed at once to free the file for the OleDb connections that follow. On
        /// failure it logs and returns early, and each table creator later tries the same Create
        /// again.
        /// </summary>
        private void createAccessDb(string filePath) {
            Catalog cat = new Catalog();
            if (!File.Exists(filePath)) {
                // create access database
                try {
                    // Create makes the file from the connection string alone, so the Data Source
                    // path and the password both come from connectionString.
                    cat.Create(connectionString);
                    ((Connection)cat.ActiveConnection).Close();
                } catch (Exception e) {
                    log.Error("create database exception: " + e);
                    return;
                }
            }
        }

        /// <summary>
        /// Creates the version table, whose single integer column is also its primary key, then
        /// records version 1. updateDBVersion queues the write, so during init the row is inserted
        /// only after init itself has finished. At that point the UPDATE finds no row, and
        /// updateDBVersion_priv falls back to an INSERT of 1.
        /// </summary>
        private void createVersionTable() {
            try {
                Catalog cat = new Catalog();

                if (!File.Exists(mDBFile)) {
                    // create access database
                    try {
                        cat.Create(connectionString);
                    } catch (Exception e) {
                        log.Error("create access database failure: " + e);
                    }
                }
                // The version seed is written only when this call creates the table, so an
                // existing file keeps whatever version it already stores.
                if (!IsTableExisting(versionTableName)) {
                    Connection cn= new Connection();
                    cn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = cn;
                    ADOX.Table tbl = new ADOX.Table();

                    tbl.Name = versionTableName;

                    ADOX.Column col1 = new ADOX.Column();
                    col1.Name = "version";
                    // An integer column, read back with an (int) cast in getDBVersion and written
                    // unquoted in updateDBVersion_priv.
                    col1.Type = DataTypeEnum.adInteger;

                    // append to the columns collection
                    tbl.Columns.Append(col1, col1.Type, 0);

                    // set the first column to the primary key
                    tbl.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, col1, null, null);

                    cat.Tables.Append(tbl);

                    cn.Close();
                    // ver is 1, not 0, so the write takes the UPDATE-then-INSERT path instead of
                    // the direct INSERT used for 0.
                    updateDBVersion(1);
                }
            } catch (Exception e) {
                log.Error("create utility table failure: ex" + e);
            }
        }

        /// <summary>
        /// Creates the server-address table. Its only column, address, is also the key, and the
        /// table is seeded with one empty-string row. getServerAddress_priv reads that row, so a
        /// fresh file yields an empty address instead of null.
        /// </summary>
        private void createServerAddressTable() {
            try {
                Catalog cat = new Catalog();

                if (!File.Exists(mDBFile)) {
                    // create access database
                    try {
                        cat.Create(connectionString);
                    } catch (Exception e) {
                        log.Error("create access database failure: " + e);
                    }
                }
                // The empty seed is written only when the table is created, so a stored address
                // survives restarts.
                if (!IsTableExisting(serverAddressTableName)) {
                    Connection cn= new Connection();
                    cn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = cn;
                    ADOX.Table tbl = new ADOX.Table();

                    tbl.Name = serverAddressTableName;

                    ADOX.Column col1 = new ADOX.Column();
                    col1.Name = "address";
                    col1.Type = DataTypeEnum.adVarWChar;

                    // append to the columns collection
                    tbl.Columns.Append(col1, col1.Type, 0);

                    // set the first column to the primary key
                    tbl.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, col1, null, null);

                    cat.Tables.Append(tbl);

                    cn.Close();

                    // Called directly instead of through updateServerAddress, so the seed row is
                    // written inside init on the handler thread without being queued. isDefault
                    // true makes it an INSERT; later non-default writes UPDATE every row.
                    updateServerAddress_priv("", true);
                }
            } catch (Exception e) {
                log.Error("create utility table failure: ex" + e);
            }
        }

        /// <summary>
        /// Creates the room configuration table, keyed by serial number. Its columns must stay in
        /// step with three places: the UPDATE text, the INSERT text with its parameter list in
        /// updateGalvelioRoomConfig_priv, and the reads in getNemoRoomConfig. getNemoRoomConfig
        /// treats a missing column as an outdated table and rebuilds it through this method. A
        /// column added here, with a matching Contains check there, is therefore added to existing
        /// files on the next read.
        /// </summary>
        private void createGalvelioRoomConfigTable()
        {
            try
            {
                Catalog cat = new Catalog();

                if (!File.Exists(mDBFile))
                {
                    // create access database
                    try
                    {
                        cat.Create(connectionString);
                    }
                    catch (Exception e)
                    {
                        log.Error("create access database failure: " + e);
                    }
                }


                // An existing table is left as it is, even if it lacks newer columns. Only
                // getNemoRoomConfig's rebuild brings such a table up to this schema.
                if (!IsTableExisting(galvelioRoomConfigTableName))
                {
                    Connection cn = new Connection();
                    cn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = cn;

                    ADOX.Table tbl = new ADOX.Table();

                    tbl.Name = galvelioRoomConfigTableName;

                    ADOX.Column col1 = new ADOX.Column();
                    col1.Name = "SN";
                    col1.Type = DataTypeEnum.adVarWChar;
                    // SN, as the primary key, gets an explicit limit of 150 characters. The other
                    // text columns below are appended with size 0.
                    col1.DefinedSize = 150;

                    // append to the columns collection
                    tbl.Columns.Append(col1, col1.Type, col1.DefinedSize);

                    // set the first column to the primary key
                    tbl.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, col1, null, null);


                    tbl.Columns.Append("swversion", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("hwversion", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("devicename", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("devicenumber", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("serverAddress", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("videoinputDev", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("audioinputDev", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("audiooutputDev", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("language", DataTypeEnum.adVarWChar, 0);
                    // autoanswer and the other adInteger columns are 32-bit integers and must
                    // match the (int) casts in getNemoRoomConfig. A wider value in the config
                    // object would not fit.
                    tbl.Columns.Append("autoanswer", DataTypeEnum.adInteger, 0);
                    
                    // adBoolean columns come back as bool and are read with (bool) casts. In the
                    // UPDATE text they are written through bool.ToString as True or False.
                    tbl.Columns.Append("isdhcp", DataTypeEnum.adBoolean, 0);
                    tbl.Columns.Append("ipaddress", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("gateway", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("submask", DataTypeEnum.adInteger, 0);
                    tbl.Columns.Append("dns1", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("dns2", DataTypeEnum.adVarWChar, 0);

                    tbl.Columns.Append("volume", DataTypeEnum.adInteger, 0);
                    tbl.Columns.Append("oobflag", DataTypeEnum.adBoolean, 0);
                    // From this column on, getNemoRoomConfig checks each column, or each group
                    // headed by one column, with Columns.Contains before reading it.
                    tbl.Columns.Append("cameraAutoSwitchFlag", DataTypeEnum.adInteger, 0);
                    tbl.Columns.Append("dotDisturbIncall", DataTypeEnum.adBoolean, 0);
                    // This column is written from and read into config.mFeccControlOpened, in both
                    // updateGalvelioRoomConfig_priv and getNemoRoomConfig.
                    tbl.Columns.Append("feccClosed", DataTypeEnum.adBoolean, 0);
                    tbl.Columns.Append("Screenoffset_left", DataTypeEnum.adInteger, 0);
                    tbl.Columns.Append("Screenoffset_top", DataTypeEnum.adInteger, 0);
                    tbl.Columns.Append("Screenoffset_width", DataTypeEnum.adInteger, 0);
                    tbl.Columns.Append("Screenoffset_height", DataTypeEnum.adInteger, 0);

                    tbl.Columns.Append("layoutmode", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("layoutbasemode", DataTypeEnum.adInteger, 0);

                    // getNemoRoomConfig checks this proxy group only through mIsProxySet. The
                    // seven columns from mIsProxySet to mForwarPort must therefore be added or
                    // removed together.
                    tbl.Columns.Append("mIsProxySet", DataTypeEnum.adBoolean, 0);
                    tbl.Columns.Append("mProxyDomain", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("mProxyPort", DataTypeEnum.adInteger, 0);
                    tbl.Columns.Append("mProxyAuthMode", DataTypeEnum.adVarWChar, 0);

                    tbl.Columns.Append("mIsUdpForwardSet", DataTypeEnum.adBoolean, 0);
                    tbl.Columns.Append("mForwardDomain", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("mForwarPort", DataTypeEnum.adInteger, 0);

                    tbl.Columns.Append("mDVIorVGA", DataTypeEnum.adVarWChar, 0);
                    // getNemoRoomConfig uses mMainWindowScreenIndex as the marker for itself and
                    // the next three columns, down to mStartupOnReboot.
                    tbl.Columns.Append("mMainWindowScreenIndex", DataTypeEnum.adInteger, 0);
                    tbl.Columns.Append("mMEHardSupportTouch", DataTypeEnum.adBoolean, 0);
                    tbl.Columns.Append("mSoftKeyboradOpen", DataTypeEnum.adBoolean, 0);


                    tbl.Columns.Append("mStartupOnReboot", DataTypeEnum.adBoolean, 0);
                    tbl.Columns.Append("mEnabledAEDumper", DataTypeEnum.adBoolean, 0);
                    tbl.Columns.Append("mLocalViewMirror", DataTypeEnum.adBoolean, 0);
                    // mSysSleepTime is the marker for itself and mScreenSaversTime when the row is
                    // read back.
                    tbl.Columns.Append("mSysSleepTime", DataTypeEnum.adInteger, 0);
                    tbl.Columns.Append("mScreenSaversTime", DataTypeEnum.adInteger, 0);

                    tbl.Columns.Append("mOpen4KTest", DataTypeEnum.adBoolean, 0);
                    // mInput1ECEnable is the marker for the five input columns that end with
                    // mInput2MixOutput.
                    tbl.Columns.Append("mInput1ECEnable", DataTypeEnum.adBoolean, 0);
                    tbl.Columns.Append("mInput1MusicEnable", DataTypeEnum.adBoolean, 0);
                    tbl.Columns.Append("mInput2Open", DataTypeEnum.adBoolean, 0);
                    tbl.Columns.Append("mInput2MusicEnable", DataTypeEnum.adBoolean, 0);
                    tbl.Columns.Append("mInput2MixOutput", DataTypeEnum.adBoolean, 0);

                    // mCustomerServiceGalvelio is the marker for itself and mCustomerServicePhone.
                    // It is filled from and read into config.mCustomerServiceNemo.
                    tbl.Columns.Append("mCustomerServiceGalvelio", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("mCustomerServicePhone", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("mRecordingNotify", DataTypeEnum.adBoolean, 0);

                    // mAPPassword is the marker for the whole group down to mSock5Password: the
                    // two access-point columns and the five SOCKS5 columns.
                    tbl.Columns.Append("mAPPassword", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("mAPIsOpened", DataTypeEnum.adBoolean, 0);

                    tbl.Columns.Append("mIsSocks5ProxySet", DataTypeEnum.adBoolean, 0);
                    tbl.Columns.Append("mSock5ProxyDomain", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("mSock5ProxyPort", DataTypeEnum.adInteger, 0);
                    tbl.Columns.Append("mSock5Username", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("mSock5Password", DataTypeEnum.adVarWChar, 0);

                    tbl.Columns.Append("mOnlyShowChairman", DataTypeEnum.adBoolean, 0);

                    tbl.Columns.Append("mDisplayNameSizeIndex", DataTypeEnum.adInteger, 0);

                    // The table is created only when every append above succeeds. A failed append
                    // throws into the outer catch, and no table is written.
                    cat.Tables.Append(tbl);

                    cn.Close();
                }
            }
            catch (Exception e)
            {
                log.Error("create GalvelioRoomConfig table failure: ex" + e);
            }
        }

        /// <summary>
        /// Creates the camera preset table. Its key, locationAndIndex, is the text location + "-" +
        /// index built by updateCameraPreset_priv. location and index are also stored separately,
        /// so delCameraPreset_priv can delete every preset of one location and getCameraPresetDict
        /// can group rows without parsing the key.
        /// </summary>
        private void createCameraPresetTable()
        {
            try
            {
                Catalog cat = new Catalog();

                if (!File.Exists(mDBFile))
                {
                    // create access database
                    try
                    {
                        cat.Create(connectionString);
                    }
                    catch (Exception e)
                    {
                        log.Error("create access database failure: " + e);
                    }
                }


                if (!IsTableExisting(cameraPresetTableName))
                {
                    Connection cn = new Connection();
                    cn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = cn;

                    ADOX.Table tbl = new ADOX.Table();

                    tbl.Name = cameraPresetTableName;

                    ADOX.Column col1 = new ADOX.Column();
                    col1.Name = "locationAndIndex";
                    col1.Type = DataTypeEnum.adVarWChar;
                    // The combined key is limited to 100 characters, so a location name must leave
                    // room for the dash and the digits of the index.
                    col1.DefinedSize = 100;

                    // append to the columns collection
                    tbl.Columns.Append(col1, col1.Type, col1.DefinedSize);

                    // set the first column to the primary key
                    tbl.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, col1, null, null);

                    tbl.Columns.Append("location", DataTypeEnum.adVarWChar, 0);
                    // Every SQL statement writes this column as [index] in brackets, so the name
                    // is never parsed as a keyword.
                    tbl.Columns.Append("index", DataTypeEnum.adInteger, 0);
                    tbl.Columns.Append("panPos", DataTypeEnum.adInteger, 0);
                    tbl.Columns.Append("tiltPos", DataTypeEnum.adInteger, 0);
                    tbl.Columns.Append("zoomPos", DataTypeEnum.adInteger, 0);
                    tbl.Columns.Append("imagePath", DataTypeEnum.adVarWChar, 0);

                    cat.Tables.Append(tbl);

                    cn.Close();
                }
            }
            catch (Exception e)
            {
                log.Error("create CameraPreset table failure: ex" + e);
            }
        }

        /// <summary>
        /// Creates the camera image-setting table: one row per camera, keyed by mCameraKeyId (up to
        /// 200 characters). The primary-key constraint is named after the column instead of
        /// FirstTablePrimaryKey. All value columns are integers except mFlipVertical, and
        /// getAllCameraSetting reads them back with matching casts.
        /// </summary>
        private void createCameraSettingTable()
        {
            try
            {
                Catalog cat = new Catalog();

                if (!File.Exists(mDBFile))
                {
                    // create access database
                    try
                    {
                        cat.Create(connectionString);
                    }
                    catch (Exception e)
                    {
                        log.Error("create access database failure: " + e);
                    }
                }


                if (!IsTableExisting(cameraSettingTableName))
                {
                    Connection cn = new Connection();
                    cn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = cn;

                    ADOX.Table tbl = new ADOX.Table();

                    tbl.Name = cameraSettingTableName;

                    ADOX.Column col1 = new ADOX.Column();
                    col1.Name = "mCameraKeyId";
                    col1.Type = DataTypeEnum.adVarWChar;
                    col1.DefinedSize = 200;

                    // append to the columns collection
                    tbl.Columns.Append(col1, col1.Type, col1.DefinedSize);

                    // set the first column to the primary key
                    tbl.Keys.Append("mCameraKeyId", KeyTypeEnum.adKeyPrimary, col1, null, null);

                    tbl.Columns.Append("mSaturation", DataTypeEnum.adInteger, 0);
                    tbl.Columns.Append("mChroma", DataTypeEnum.adInteger, 0);
                    tbl.Columns.Append("mBrightness", DataTypeEnum.adInteger, 0);
                    tbl.Columns.Append("mContrast", DataTypeEnum.adInteger, 0);
                    tbl.Columns.Append("mAcutance", DataTypeEnum.adInteger, 0);
                    tbl.Columns.Append("mFlipVertical", DataTypeEnum.adBoolean, 0);

                    cat.Tables.Append(tbl);

                    cn.Close();
                }
            }
            catch (Exception e)
            {
                log.Error("create CameraSetting table failure: ex" + e);
            }
        }

        /// <summary>
        /// Creates a key/value table with two 50-character text columns and seeds the 'floor' key
        /// with 0 through updateNotificationFloor. Values are stored as text, so
        /// getNotificationFloor turns them back into numbers with long.Parse.
        /// </summary>
        private void createUtilityTable()
        {
            try
            {
                Catalog cat = new Catalog();

                if (!File.Exists(mDBFile))
                {
                    // create access database
                    try
                    {
                        cat.Create(connectionString);
                    }
                    catch (Exception e)
                    {
                        log.Error("create access database failure: " + e);
                    }
                }


                if (!IsTableExisting(utilityTableName))
                {
                    Connection cn = new Connection();
                    cn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = cn;

                    ADOX.Table tbl = new ADOX.Table();

                    tbl.Name = utilityTableName;

                    ADOX.Column col1 = new ADOX.Column();
                    col1.Name = "utilityKey";
                    col1.Type = DataTypeEnum.adVarWChar;
                    col1.DefinedSize = 50;

                    // append to the columns collection
                    tbl.Columns.Append(col1, col1.Type, col1.DefinedSize);

                    // set the first column to the primary key
                    tbl.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, col1, null, null);

                    // A long has at most 20 characters including its sign, so any notification
                    // floor fits in the 50-character value column.
                    tbl.Columns.Append("utilityValue", DataTypeEnum.adVarWChar, 50);


                    cat.Tables.Append(tbl);

                    cn.Close();

                    // Goes through the public method, and so through mHandler.sendAction, although
                    // init is already running on the handler thread. Floor 0 selects the INSERT
                    // branch, which creates the 'floor' row.
                    updateNotificationFloor(0);
                }
            }
            catch (Exception e)
            {
                log.Error("create utility table failure: ex" + e);
            }
        }

        /// <summary>
        /// Creates the saved-login table, keyed by userID. date is a text column: it is written
        /// from a long and read back with long.Parse, so a row whose date text is not numeric is
        /// skipped by both getters.
        /// </summary>
        private void createUsersTable() {
            try {
                Catalog cat = new Catalog();

                if (!File.Exists(mDBFile)) {
                    // create access database
                    try {
                        cat.Create(connectionString);
                    } catch (Exception e) {
                        log.Error("create access database failure: " + e);
                    }
                }


                if (!IsTableExisting(usersTableName)) {
                    Connection cn = new Connection();
                    cn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = cn;

                    ADOX.Table tbl = new ADOX.Table();

                    tbl.Name = usersTableName;

                    ADOX.Column col1 = new ADOX.Column();
                    col1.Name = "userID";
                    col1.Type = DataTypeEnum.adVarWChar;
                    col1.DefinedSize = 50;

                    // append to the columns collection
                    tbl.Columns.Append(col1, col1.Type, col1.DefinedSize);

                    // set the first column to the primary key
                    tbl.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, col1, null, null);

                    tbl.Columns.Append("storePassword", DataTypeEnum.adBoolean, 0);
                    // password is plain adVarWChar text. It is written with escapeSql in the
                    // UPDATE branch and as a parameter in the INSERT branch.
                    tbl.Columns.Append("password", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("autoLogin", DataTypeEnum.adBoolean, 0);
                    tbl.Columns.Append("date", DataTypeEnum.adVarWChar, 0);


                    cat.Tables.Append(tbl);

                    cn.Close();
                }
            } catch (Exception e) {
                log.Error("createUsersTable exception: " + e);
            }
        }

        /// <summary>
        /// Creates the call history table, keyed by a record ID. userID ties each record to a
        /// login, which lets clearCallRecordInfoByUser_priv delete one user's history. date is text
        /// holding a long, parsed back in getCallRecordInfoList_priv.
        /// </summary>
        private void createUserCallHistory() {
            try {
                Catalog cat = new Catalog();

                if (!File.Exists(mDBFile)) {
                    // create access database
                    try {
                        cat.Create(connectionString);
                    } catch (Exception e) {
                        log.Error("create access database failure: " + e);
                    }
                }


                if (!IsTableExisting(callHistoryTableName)) {
                    Connection cn = new Connection();
                    cn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = cn;

                    ADOX.Table tbl = new ADOX.Table();

                    tbl.Name = callHistoryTableName;

                    ADOX.Column col1 = new ADOX.Column();
                    col1.Name = "ID";
                    col1.Type = DataTypeEnum.adVarWChar;
                    col1.DefinedSize = 50;

                    // append to the columns collection
                    tbl.Columns.Append(col1, col1.Type, col1.DefinedSize);

                    // set the first column to the primary key
                    tbl.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, col1, null, null);

                    tbl.Columns.Append("userID", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("displayName", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("dialNumber", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("portrailUrl", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("needPassword", DataTypeEnum.adBoolean, 0);
                    tbl.Columns.Append("type", DataTypeEnum.adInteger, 0);
                    tbl.Columns.Append("date", DataTypeEnum.adVarWChar, 0);
                    // category and type are integers, read with (int) casts. needPassword is a
                    // boolean.
                    tbl.Columns.Append("category", DataTypeEnum.adInteger, 0);


                    cat.Tables.Append(tbl);

                    cn.Close();
                }
            } catch (Exception e) {
                log.Error("createUserCallHistory exception: " + e);
            }
        }

        /// <summary>
        /// Creates the schedule table, or, if it already exists, checks whether it has the
        /// meetingType column. A table without that column is rebuilt by reCreateScheduleTable. The
        /// rebuild is queued on the handler, so it runs after the current init pass instead of
        /// inside it. The time, owner and createTime columns are text holding longs.
        /// </summary>
        private void createUserScheduleTable() {
            try {
                Catalog cat = new Catalog();

                if (!File.Exists(mDBFile)) {
                    // create access database
                    try {
                        cat.Create(connectionString);
                    } catch (Exception e) {
                        log.Error("create access database failure: " + e);
                    }
                }

                if (!IsTableExisting(scheduleInfoTableName)) {
                    Connection cn = new Connection();
                    cn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = cn;

                    ADOX.Table tbl = new ADOX.Table();

                    tbl.Name = scheduleInfoTableName;

                    ADOX.Column col1 = new ADOX.Column();
                    col1.Name = "ID";
                    col1.Type = DataTypeEnum.adVarWChar;
                    col1.DefinedSize = 50;

                    // append to the columns collection
                    tbl.Columns.Append(col1, col1.Type, col1.DefinedSize);

                    // set the first column to the primary key
                    tbl.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, col1, null, null);

                    tbl.Columns.Append("startTime", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("endTime", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("title", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("address", DataTypeEnum.adVarWChar, 0);
                    // details and participants are adLongVarWChar (memo) columns, so their values
                    // are not cut at the short-text limit that the other text columns have.
                    tbl.Columns.Append("details", DataTypeEnum.adLongVarWChar, 0);
                    tbl.Columns.Append("owner", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("ownerName", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("ownerAvatar", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("autoInvite", DataTypeEnum.adInteger, 0);
                    tbl.Columns.Append("conferenceNumber", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("createTime", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("week", DataTypeEnum.adInteger, 0);
                    tbl.Columns.Append("password", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("participants", DataTypeEnum.adLongVarWChar, 0);
                    tbl.Columns.Append("beginDay", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("endDay", DataTypeEnum.adVarWChar, 0);
                    // yearWeek holds the text produced by GetYearWeek. getScheduleInfoList_priv
                    // filters on it for an exact match.
                    tbl.Columns.Append("yearWeek", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("dayOfWeek", DataTypeEnum.adInteger, 0);
                    // meetingType is the column whose absence triggers the rebuild. periodDetail
                    // and periodIndex are read only when meetingType is present.
                    tbl.Columns.Append("meetingType", DataTypeEnum.adInteger, 0);
                    tbl.Columns.Append("periodDetail", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("periodIndex", DataTypeEnum.adInteger, 0);

                    cat.Tables.Append(tbl);

                    cn.Close();
                } else{
                    // Loads the whole table just to see its columns. Fill adds the result's
                    // columns to the DataTable even when no rows come back, so an empty table is
                    // checked as well.
                    string selectSql = "select * from " + scheduleInfoTableName;
                    OleDbConnection connection = new OleDbConnection(connectionString);
                    OleDbDataAdapter myadapter = new OleDbDataAdapter(selectSql, connection);
                    DataSet ds = new DataSet();
                    myadapter.Fill(ds, scheduleInfoTableName);
                    connection.Close();
                    // Only meetingType is tested. A table that has it is taken to have
                    // periodDetail and periodIndex too.
                    if (!ds.Tables[scheduleInfoTableName].Columns.Contains("meetingType"))
                    {
                        // The rebuild drops and recreates this same table. Queuing it keeps that
                        // work out of the running create sequence and after any actions already
                        // queued.
                        mHandler.postAction(() =>
                        {
                            reCreateScheduleTable();
                        });
                    }
                }
            } catch (Exception e) {
                log.Error("createScheduleInfoTable exception: " + e);
            }
        }

        /// <summary>
        /// Rebuilds the schedule table with the current schema and keeps its rows. It reads every
        /// schedule first (report2UI false, so no callback fires), drops the table, lets
        /// createUserScheduleTable create it fresh, then writes each row back through
        /// updatScheduleInfo_priv, which inserts because the new table is empty. If the drop fails,
        /// nothing else happens and the old table stays. Rows that failed to parse during the read
        /// are not carried over.
        /// </summary>
        private void reCreateScheduleTable()
        {
            List<DBScheduleInfo> scheduleInfoList = getScheduleInfoList_priv(string.Empty, false);
            bool result = false;
            result = delTableByTableName(scheduleInfoTableName);
            if (result)
            {
                // The table is gone at this point, so this call takes its create branch and cannot
                // queue a second rebuild.
                createUserScheduleTable();
                if (scheduleInfoList != null)
                {
                    foreach (DBScheduleInfo scheduleInfo in scheduleInfoList)
                    {
                        // yearWeek is recomputed from startTime, so every carried-over row gets
                        // the key GetYearWeek produces now. An empty result, when the conversion
                        // threw, keeps the stored value.
                        string yearWeek = GetYearWeek(scheduleInfo.startTime);
                        if (yearWeek.Length > 0)
                        {
                            if (!yearWeek.Equals(scheduleInfo.yearWeek))
                            {
                                scheduleInfo.yearWeek = yearWeek;
                            }
                        }
                        // Fields the old table lacked, such as meetingType, are inserted with
                        // whatever defaults DBScheduleInfo gives them, because the read left them
                        // untouched.
                        updatScheduleInfo_priv(scheduleInfo);
                    }
                }
            }
        }
        /// <summary>
        /// Creates the group membership table. Each row links one user to one group through its id,
        /// built as userId@groupId by updateEntGroupConInfo. groupId is stored again on its own so
        /// getEntGroupConInfo can filter on it. A user in two groups therefore has two rows with
        /// different ids.
        /// </summary>
        private void createContactsGroupDataTable() {
            try {
                Catalog cat = new Catalog();

                if (!File.Exists(mDBFile)) {
                    // create access database
                    try {
                        cat.Create(connectionString);
                    } catch (Exception e) {
                        log.Error("create access database failure: " + e);
                    }
                }


                if (!IsTableExisting(contactsGroupDataTableName)) {
                    Connection cn = new Connection();
                    cn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = cn;

                    ADOX.Table tbl = new ADOX.Table();

                    tbl.Name = contactsGroupDataTableName;

                    ADOX.Column col1 = new ADOX.Column();
                    col1.Name = "id";
                    col1.Type = DataTypeEnum.adVarWChar;
                    col1.DefinedSize = 100;

                    // append to the columns collection
                    tbl.Columns.Append(col1, col1.Type, col1.DefinedSize);

                    // set the first column to the primary key
                    tbl.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, col1, null, null);

                    tbl.Columns.Append("groupId", DataTypeEnum.adVarWChar, 0);


                    cat.Tables.Append(tbl);

                    cn.Close();
                }
            } catch (Exception e) {
                log.Error("createContactsDataTable exception: " + e);
            }
        }

        /// <summary>
        /// Returns the proxy row's text, read on the caller's thread. ExecuteScalar gives the first
        /// column of the first row. With the table empty it returns null, and the cast passes that
        /// null through. A failed query leaves the empty string.
        /// </summary>
        public string getProxyInfo()
        {
            string result = string.Empty;
            try
            {
                string selectSql = "select * from " + proxyTableName;
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(selectSql, connection);
                connection.Open();
                result = (string)command.ExecuteScalar();
                connection.Close();
            }
            catch (Exception e)
            {
                log.Error("error: " + e);
            }
            return result;
        }
        /// <summary>
        /// isDefault true inserts a new row and is meant only for seeding the empty table. false
        /// rewrites the proxy column of every row, because the UPDATE has no WHERE. It runs on
        /// whichever thread calls it.
        /// </summary>
        public void updateProxyInfo(string proxyStr, bool isDefault)
        {
            try
            {
                string sql = "";
                if (isDefault)
                {
                    sql = "insert into " + proxyTableName + " ([proxy]) values ('" + escapeSql(proxyStr) + "')";
                }
                else
                {
                    sql = "update " + proxyTableName + " set [proxy]='" + escapeSql(proxyStr) + "'";
                }
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);
                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0)
                {
                    log.Error("update proxy info failure");
                }
                connection.Close();
            }
            catch (Exception e)
            {
                log.Error("update proxy info failure: " + e);
            }
        }

        /// <summary>
        /// Returns the user ids of one group. Each stored id has the form userId@groupId; it is
        /// split on '@' and the first part kept, so u7@g2 yields u7. Split always returns at least
        /// one element, so the length check never skips a row. A row whose id cannot be cast to
        /// string is logged and skipped, and the list is never null.
        /// </summary>
        public List<string> getEntGroupConInfo(string groupId) {
            List<string> contactIds = new List<string>();
            try {
                OleDbConnection connection = new OleDbConnection(connectionString);

                // groupId is matched against the separate groupId column, not against the
                // composite id, so the split below is needed only to recover the user part.
                string selectSql = "select * from " + contactsGroupDataTableName + " where groupId='" + escapeSql(groupId) + "'";
                OleDbDataAdapter myadapter = new OleDbDataAdapter(selectSql, connection);
                DataSet ds = new DataSet();
                myadapter.Fill(ds, contactsGroupDataTableName);
                foreach (DataRow dr in ds.Tables[contactsGroupDataTableName].Rows) {
                    try {
                        string id = (string)dr["id"];
                        string[] strs = id.Split('@');
                        if (strs.Length > 0) {
                            contactIds.Add(strs[0]);
                        }
                    } catch (Exception e) {
                        log.Error("fill enterprise group contact list error: " + e);
                    }
                }
                connection.Close();
            } catch (Exception e) {
                log.Error("get enterprise group contact list error: " + e);
            }
            return contactIds;
        }

        /// <summary>
        /// Adds each user to the group under the composite id userId@groupId, using one open
        /// connection for the whole loop. The lookup decides whether the row is already there. Only
        /// a missing row gets the parameterised INSERT of id and groupId. An exception stops the
        /// loop, and users later in the list are not processed.
        /// </summary>
        public void updateEntGroupConInfo(string groupId, List<string> userIds) {
            try {
                string tablename = contactsGroupDataTableName;
                OleDbConnection connection = new OleDbConnection(connectionString);
                connection.Open();

                foreach (string userId in userIds) {
                    // Example: user u7 and group g2 give id u7@g2, the value getEntGroupConInfo
                    // later splits back into u7.
                    string id = userId + "@" + groupId;
                    string sql = "select * from " + tablename + " where id='" + escapeSql(id) + "'";
                    OleDbCommand command = new OleDbCommand(sql, connection);
                    object existing = command.ExecuteScalar();
                    if (existing == null) {

                        sql = "insert into " + tablename + " ([id],[groupId]) values (@id,@groupId)";
                    }
                    command = new OleDbCommand(sql, connection);
                    // OleDb binds parameters by position, not by name, so these two calls must
                    // stay in the order of [id],[groupId] in the INSERT.
                    command.Parameters.AddWithValue("@id", id);
                    command.Parameters.AddWithValue("@gourpId", groupId);
                    int rowsAffected = command.ExecuteNonQuery();
                    if (rowsAffected <= 0) {
                        log.Error("add/update enterprise group contact (" + id + ") failure");
                    }
                }
                connection.Close();
            } catch (Exception e) {
                log.Error("update enterprise group contact exception: " + e);
            }
        }

        /// <summary>
        /// Deletes each user's membership row for the group, one DELETE per user on a shared
        /// connection. A user with no row only produces a logged failure, and the loop carries on
        /// with the next user.
        /// </summary>
        public void deleteEntGroupConInfo(string groupId, List<string> userIds) {
            try {
                string tablename = contactsGroupDataTableName;
                OleDbConnection connection = new OleDbConnection(connectionString);
                connection.Open();
                foreach (string userId in userIds) {
                    string id = userId + "@" + groupId;
                    string sql = "delete from " + tablename + " where id='" + escapeSql(id) + "'";
                    OleDbCommand command = new OleDbCommand(sql, connection);
                    int rowsAffected = command.ExecuteNonQuery();
                    if (rowsAffected <= 0) {
                        log.Error("delete enterprise group contact (" + id + ") failure");
                    }
                }
                connection.Close();
            } catch (Exception e) {
                log.Error("delete enterprise group contact exception: " + e);
            }
        }

        /// <summary>
        /// Empties the membership table with Jet's delete * syntax, on the caller's thread. An
        /// already empty table returns 0 rows affected, which is logged as a failure although
        /// nothing went wrong.
        /// </summary>
        public void clearAllEntGroupConInfo() {
            try {
                string tablename = contactsGroupDataTableName;
                string sql = "delete * from " + tablename;
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);
                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0) {
                    log.Error("clear AllEntGroupConInfo failure");
                }
                connection.Close();
            } catch (Exception e) {
                log.Error("clear AllEntGroupConInfo exception: " + e);
            }
        }

        /// <summary>
        /// Creates the enterprise contacts table, keyed by id (50 characters). deviceType is the
        /// column getEntConInfo filters and groups on, and name is the order it returns contacts
        /// in.
        /// </summary>
        private void createContactsDataTable() {
            try {
                Catalog cat = new Catalog();

                if (!File.Exists(mDBFile)) {
                    // create access database
                    try {
                        cat.Create(connectionString);
                    } catch (Exception e) {
                        log.Error("create access database failure: " + e);
                    }
                }


                if (!IsTableExisting(contactsDataTableName)) {
                    Connection cn = new Connection();
                    cn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = cn;

                    ADOX.Table tbl = new ADOX.Table();

                    tbl.Name = contactsDataTableName;

                    ADOX.Column col1 = new ADOX.Column();
                    col1.Name = "id";
                    col1.Type = DataTypeEnum.adVarWChar;
                    col1.DefinedSize = 50;

                    // append to the columns collection
                    tbl.Columns.Append(col1, col1.Type, col1.DefinedSize);

                    // set the first column to the primary key
                    tbl.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, col1, null, null);

                    tbl.Columns.Append("userId", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("number", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("name", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("url", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("deviceType", DataTypeEnum.adVarWChar, 0);


                    cat.Tables.Append(tbl);

                    cn.Close();
                }
            } catch (Exception e) {
                log.Error("createContactsDataTable exception: " + e);
            }
        }

        /// <summary>
        /// Builds a map from device type to its contacts, with one query per type, each ordered by
        /// name. Types with no readable rows are left out of the map instead of being mapped to an
        /// empty list. A type listed twice that has rows makes Dictionary.Add throw. The outer
        /// catch then stops the loop, and what was collected so far is returned.
        /// </summary>
        public Dictionary<string, List<DBEnterpriseContactInfo>> getEntConInfo(string[] types) {
            Dictionary<string, List<DBEnterpriseContactInfo>> contactsDict = new Dictionary<string, List<DBEnterpriseContactInfo>>();
            try {
                OleDbConnection connection = new OleDbConnection(connectionString);

                for (int i = 0; i < types.Length; i++) {
                    // Each type value is escaped and placed in its own query, so an empty string
                    // selects contacts whose deviceType is the empty string.
                    string selectSql = "select * from " + contactsDataTableName + " where deviceType='" + escapeSql(types[i]) + "' order by name";
                    OleDbDataAdapter myadapter = new OleDbDataAdapter(selectSql, connection);
                    DataSet ds = new DataSet();
                    myadapter.Fill(ds, contactsDataTableName);
                    List<DBEnterpriseContactInfo> contacts = new List<DBEnterpriseContactInfo>();
                    foreach (DataRow dr in ds.Tables[contactsDataTableName].Rows) {
                        try {
                            DBEnterpriseContactInfo contact = new DBEnterpriseContactInfo();
                            // A DBNull in any column makes its (string) cast throw, so that
                            // contact is logged and skipped while the rest of the type is still
                            // read.
                            contact.id = (string)dr["id"];
                            contact.uId = (string)dr["userId"];
                            contact.name = (string)dr["name"];
                            contact.number = (string)dr["number"];
                            contact.url = (string)dr["url"];
                            contact.deviceType = (string)dr["deviceType"];
                            contacts.Add(contact);
                        } catch (Exception e) {
                            log.Error("fill enterprise contact list error: " + e);
                        }
                    }
                    if (contacts.Count > 0) {
                        contactsDict.Add(types[i], contacts);
                    }
                }
                connection.Close();
            } catch (Exception e) {
                log.Error("get enterprise contact list error: " + e);
            }
            return contactsDict;
        }

        /// <summary>
        /// Wrapper for a single type. It returns null, not an empty list, when the type has no
        /// contacts or the lookup failed, so callers must check for null.
        /// </summary>
        public List<DBEnterpriseContactInfo> getEntConInfo(string type) {
            string[] types = new string[1];
            types[0] = type;
            Dictionary<string, List<DBEnterpriseContactInfo>> entContsDict = getEntConInfo(types);
            if (entContsDict != null && entContsDict.ContainsKey(type)) {
                return entContsDict[type];
            } else {
                return null;
            }
        }

        /// <summary>
        /// Upserts each contact on one shared connection, on the caller's thread. An existing id
        /// gets an UPDATE with all values written as escaped literals. A new id gets the
        /// parameterised INSERT. The existence check and the write are separate statements, so they
        /// are not one atomic step.
        /// </summary>
        public void updateEntConInfo(List<DBEnterpriseContactInfo> contactList) {
            try {
                string tablename = contactsDataTableName;
                OleDbConnection connection = new OleDbConnection(connectionString);
                connection.Open();

                foreach (DBEnterpriseContactInfo contact in contactList) {
                    string sql = "select * from " + tablename + " where id='" + escapeSql(contact.id) + "'";
                    OleDbCommand command = new OleDbCommand(sql, connection);
                    object existing = command.ExecuteScalar();
                    if (existing != null) {
                        sql = "update " + tablename + " set [id]='" + escapeSql(contact.id) + "',[userId]='" + escapeSql(contact.uId) + "',[name]='" + escapeSql(contact.name) + "',[number]='" + escapeSql(contact.number) + "',[url]='" + escapeSql(contact.url) + "',[deviceType]='" + escapeSql(contact.deviceType) + "' where ID='" + escapeSql(contact.id) + "'";
                    } else {

                        sql = "insert into " + tablename + " ([id],[userId], [name], [number], [url], [deviceType]) values (@id,@userId,@name,@number,@url,@deviceType)";
                    }
                    command = new OleDbCommand(sql, connection);
                    // These six parameters fill the INSERT's placeholders by position, so their
                    // order must follow ([id],[userId],[name],[number],[url],[deviceType]).
                    command.Parameters.AddWithValue("@id", contact.id);
                    command.Parameters.AddWithValue("@userId", contact.uId);
                    command.Parameters.AddWithValue("@name", contact.name);
                    command.Parameters.AddWithValue("@number", contact.number);
                    command.Parameters.AddWithValue("@url", contact.url);
                    command.Parameters.AddWithValue("@deviceType", contact.deviceType);
                    int rowsAffected = command.ExecuteNonQuery();
                    if (rowsAffected <= 0) {
                        log.Error("add/update enterprise contact (" + contact.id + ") failure");
                    }
                }
                connection.Close();
            } catch (Exception e) {
                log.Error("update enterprise contact exception: " + e);
            }
        }

        /// <summary>
        /// Wraps one contact in a list and reuses the list upsert, with the same caller-thread
        /// behaviour.
        /// </summary>
        public void updateEntConInfo(DBEnterpriseContactInfo info) {
            List<DBEnterpriseContactInfo> infos = new List<DBEnterpriseContactInfo>();
            infos.Add(info);
            updateEntConInfo(infos);
        }

        /// <summary>
        /// Deletes contacts by id, one statement each, on a shared connection on the caller's
        /// thread. A missing id is logged and skipped.
        /// </summary>
        public void deleteEntConInfo(List<string> Ids) {
            try {
                string tablename = contactsDataTableName;
                OleDbConnection connection = new OleDbConnection(connectionString);
                connection.Open();
                foreach (string Id in Ids) {
                    string sql = "delete from " + tablename + " where id='" + escapeSql(Id) + "'";
                    OleDbCommand command = new OleDbCommand(sql, connection);
                    int rowsAffected = command.ExecuteNonQuery();
                    if (rowsAffected <= 0) {
                        log.Error("delete enterprise contact (" + Id + ") failure");
                    }
                }
                connection.Close();
            } catch (Exception e) {
                log.Error("delete enterprise contact exception: " + e);
            }
        }

        /// <summary>
        /// Single-id wrapper over the list delete.
        /// </summary>
        public void deleteEntConInfo(string Id) {
            List<string> Ids = new List<string>();
            Ids.Add(Id);
            deleteEntConInfo(Ids);
        }

        public void clearAllEntConInfo() {
            clearAllEntConInfo_priv();
        }

        /// <summary>
        /// Empties the contacts table on the caller's thread. Despite the _priv suffix, nothing
        /// here goes through the handler. An empty table is logged as a failure.
        /// </summary>
        private void clearAllEntConInfo_priv() {
            try {
                string tablename = contactsDataTableName;
                string sql = "delete * from " + tablename;
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);
                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0) {
                    log.Error("clear user callRecordInfo failure");
                }
                connection.Close();
            } catch (Exception e) {
                log.Error("clear user callRecordInfo exception: " + e);
            }
        }

        public void clearAllEntConVer() {
            clearAllEntConVer_priv();
        }

        /// <summary>
        /// Empties the contacts version table on the caller's thread. After this,
        /// getContactsVersion returns a default object for every user until updateContactsVersion
        /// writes again.
        /// </summary>
        private void clearAllEntConVer_priv() {
            try {
                string tablename = contactsVersionTableName;
                string sql = "delete * from " + tablename;
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);
                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0) {
                    log.Error("clear user callRecordInfo failure");
                }
                connection.Close();
            } catch (Exception e) {
                log.Error("clear user callRecordInfo exception: " + e);
            }
        }

        /// <summary>
        /// Creates the table recording, per user, which enterprise id and which contacts version
        /// (vs) were stored last. userID is the key, so each user has at most one row.
        /// </summary>
        private void createContactsVersionTable() {
            try {
                Catalog cat = new Catalog();

                if (!File.Exists(mDBFile)) {
                    // create access database
                    try {
                        cat.Create(connectionString);
                    } catch (Exception e) {
                        log.Error("create access database failure: " + e);
                    }
                }
                if (!IsTableExisting(contactsVersionTableName)) {
                    Connection cn = new Connection();
                    cn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = cn;
                    ADOX.Table tbl = new ADOX.Table();

                    tbl.Name = contactsVersionTableName;

                    ADOX.Column col1 = new ADOX.Column();
                    col1.Name = "userID";
                    col1.Type = DataTypeEnum.adVarWChar;
                    col1.DefinedSize = 50;

                    // append to the columns collection
                    tbl.Columns.Append(col1, col1.Type, col1.DefinedSize);

                    // set the first column to the primary key
                    tbl.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, col1, null, null);

                    tbl.Columns.Append("id", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("vs", DataTypeEnum.adInteger, 0);


                    cat.Tables.Append(tbl);

                    cn.Close();
                }
            } catch (Exception e) {
                log.Error("createContactsVersionTable exception: " + e);
            }
        }

        public void updateContactsVersion(EnterpriseContactVersion info) {
            try {
                string tablename = contactsVersionTableName;
                string sql = "";
                string id = info.userID;
                bool isOld = IsEntryExisting(tablename, "userID", id);
                if (isOld) {
                    // vs is concatenated unquoted because the column is an integer.
                    sql = "update " + tablename + " set [id]='" + escapeSql(info.enterpriseId) + "',[vs]=" + info.vs + " where userID='" + escapeSql(id) + "'";
                } else {
                    sql = "insert into " + tablename + " ([userID],[id],[vs]) values (@key,@id,@vs)";

                }
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);
                command.Parameters.AddWithValue("@key", id);
                command.Parameters.AddWithValue("@enterpriseId", info.enterpriseId);
                command.Parameters.AddWithValue("@vs", info.vs);
                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0) {
                    log.Error("add/update app settings (" + id + ") failure");
                }
                connection.Close();
            } catch (Exception e) {
                log.Error("update contacts version exception: " + e);
            }
        }

        /// <summary>
        /// Returns the stored version for userID, or a new EnterpriseContactVersion with default
        /// fields when there is no row or the read fails. The table name given to Fill is only a
        /// label inside the DataSet and just has to match the lookup below.
        /// </summary>
        public EnterpriseContactVersion getContactsVersion(string userID) {
            EnterpriseContactVersion contactsVersion = new EnterpriseContactVersion();
            try {
                string selectSql = "select * from " + contactsVersionTableName + " where userID='" + escapeSql(userID) + "'";
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbDataAdapter myadapter = new OleDbDataAdapter(selectSql, connection);
                DataSet ds = new DataSet();
                myadapter.Fill(ds, appSettingsTableName);
                connection.Close();
                foreach (DataRow dr in ds.Tables[appSettingsTableName].Rows) {
                    try {
                        contactsVersion.userID = (string)dr["userID"];
                        contactsVersion.enterpriseId = (string)dr["id"];
                        // vs must unbox as int. A DBNull or another type throws, is logged, and
                        // leaves the fields set so far in the returned object.
                        contactsVersion.vs = (int)dr["vs"];
                    } catch (Exception e) {
                        log.Error("get contacts version error: " + e);
                    }
                }
            } catch (Exception e) {
                log.Error("error: " + e);
            }
            return contactsVersion;
        }

        /// <summary>
        /// Creates the per-user device settings table, keyed by ID (the user id), with text columns
        /// for the display name and the audio input, audio output and video input device ids.
        /// </summary>
        private void createAppSettingsTable() {
            try {
                Catalog cat = new Catalog();

                if (!File.Exists(mDBFile)) {
                    // create access database
                    try {
                        cat.Create(connectionString);
                    } catch (Exception e) {
                        log.Error("create access database failure: " + e);
                    }
                }


                if (!IsTableExisting(appSettingsTableName)) {
                    Connection cn = new Connection();
                    cn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = cn;

                    ADOX.Table tbl = new ADOX.Table();

                    tbl.Name = appSettingsTableName;

                    ADOX.Column col1 = new ADOX.Column();
                    col1.Name = "ID";
                    col1.Type = DataTypeEnum.adVarWChar;
                    col1.DefinedSize = 50;

                    // append to the columns collection
                    tbl.Columns.Append(col1, col1.Type, col1.DefinedSize);

                    // set the first column to the primary key
                    tbl.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, col1, null, null);

                    tbl.Columns.Append("displayName", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("audioInID", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("audioOutID", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("videoInID", DataTypeEnum.adVarWChar, 0);

                    cat.Tables.Append(tbl);

                    cn.Close();
                }
            } catch (Exception e) {
                log.Error("createAppSettingsTable exception: " + e);
            }
        }

        /// <summary>
        /// Upserts the per-user device settings, keyed by userId. displayName is escaped inline
        /// before the existence check, so a null displayName throws there and nothing is written.
        /// The device id fields go through escapeSql, which accepts null.
        /// </summary>
        public void updateAppSettingsInfo(DBAppSettingsInfo appSettingInfo) {
            try {
                string name = appSettingInfo.displayName.Replace(@"'", @"''");
                string tablename = appSettingsTableName;
                string sql = "";

                string id = appSettingInfo.userId;
                bool isOld = IsEntryExisting(tablename, "ID", appSettingInfo.userId);
                if (isOld) {
                    sql = "update " + tablename + " set [displayName]='" + name + "',[audioInID]='" + escapeSql(appSettingInfo.audioInID) + "',[audioOutID]='" + escapeSql(appSettingInfo.audioOutID) + "',[videoInID]='" + escapeSql(appSettingInfo.videoInID) + "' where ID='" + escapeSql(id) + "'";
                } else {
                    sql = "insert into " + tablename + " ([ID],[displayName], [audioInID], [audioOutID], [videoInID]) values (@key,@displayName,@audioInID,@audioOutID,@videoInID)";

                }
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);
                // Parameters fill the INSERT's five placeholders by position: ID, displayName,
                // audioInID, audioOutID, videoInID.
                command.Parameters.AddWithValue("@key", id);
                command.Parameters.AddWithValue("@displayName", appSettingInfo.displayName);
                command.Parameters.AddWithValue("@audioInID", appSettingInfo.audioInID);
                command.Parameters.AddWithValue("@audioOutID", appSettingInfo.audioOutID);
                command.Parameters.AddWithValue("@videoInID", appSettingInfo.videoInID);
                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0) {
                    log.Error("add/update app settings (" + id + ") failure");
                }
                connection.Close();
            } catch (Exception e) {
                log.Error("update user exception: " + e);
            }
        }

        /// <summary>
        /// Returns the settings for userID, or a DBAppSettingsInfo with default fields when there
        /// is no row or the read fails. A cast failure on one column leaves the columns assigned
        /// before it in the returned object.
        /// </summary>
        public DBAppSettingsInfo getAppSettingsInfo(string userID) {
            DBAppSettingsInfo appsInfo = new DBAppSettingsInfo();
            try {
                string selectSql = "select * from " + appSettingsTableName + " where ID='" + escapeSql(userID) + "'";
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbDataAdapter myadapter = new OleDbDataAdapter(selectSql, connection);
                DataSet ds = new DataSet();
                myadapter.Fill(ds, appSettingsTableName);
                connection.Close();
                foreach (DataRow dr in ds.Tables[appSettingsTableName].Rows) {
                    try {
                        appsInfo.userId = (string)dr["ID"];
                        appsInfo.displayName = appsInfo.displayName = (string)dr["displayName"];
                        appsInfo.audioInID = (string)dr["audioInID"];
                        appsInfo.audioOutID = (string)dr["audioOutID"];
                        appsInfo.videoInID = (string)dr["videoInID"];
                    } catch (Exception e) {
                        log.Error("get app settings error: " + e);
                    }
                }
            } catch (Exception e) {
                log.Error("error: " + e);
            }
            return appsInfo;
        }

        /// <summary>
        /// Queues the version write on the handler and returns without waiting.
        /// </summary>
        public void updateDBVersion(int ver) {
            mHandler.postAction(() => {
                updateDBVersion_priv(ver);
            });
        }
        /// <summary>
        /// ver 0 always inserts. Any other value first runs an UPDATE of every row and, when that
        /// changes nothing, inserts instead. Example: on a fresh table, ver 1 updates 0 rows, then
        /// the INSERT writes 1, and rowsAffected becomes 1.
        /// </summary>
        private void updateDBVersion_priv(int ver) {
            try {
                string sql = "";
                if (ver == 0) {
                    sql = "insert into " + versionTableName + " ([version]) values (" + ver + ")";
                } else {
                    // No WHERE clause: every version row is set to ver, which keeps a one-row
                    // table one row.
                    sql = "update " + versionTableName + " set [version]=" + ver;
                }
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);
                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0 && ver != 0) {
                    // No version row yet (the table was just created): the version is inserted.
                    command.CommandText = "insert into " + versionTableName + " ([version]) values (@version)";
                    command.Parameters.AddWithValue("@version", ver);
                    rowsAffected = command.ExecuteNonQuery();
                }
                if (rowsAffected <= 0) {
                    log.Error("update DB version failure");
                }
                connection.Close();
            } catch (Exception e) {
                log.Error("update DB version failure: " + e);
            }
        }

        /// <summary>
        /// Reads the first version row on the caller's thread. With an empty table, ExecuteScalar
        /// returns null and the (int) unboxing throws, so the catch leaves 0. A result of 0
        /// therefore means either a stored 0 or no version at all.
        /// </summary>
        public int getDBVersion() {
            int result = 0;
            try {
                string selectSql = "select * from " + versionTableName;
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(selectSql, connection);
                connection.Open();
                result = (int)command.ExecuteScalar();
                connection.Close();
            } catch (Exception e) {
                log.Error("error: " + e);
            }
            return result;
        }

        /// <summary>
        /// Queues the address write on the handler and returns without waiting.
        /// </summary>
        public void updateServerAddress(string address, bool isDefault) {
            mHandler.postAction(() => {
                updateServerAddress_priv(address, isDefault);
            });
        }

        /// <summary>
        /// Writes the server-address row. isDefault inserts, which is used once when seeding;
        /// otherwise every row's address is overwritten, because the UPDATE has no WHERE.
        /// </summary>
        private void updateServerAddress_priv(string address, bool isDefault) {
            try {
                string sql = "";
                if (isDefault) {
                    sql = "insert into " + serverAddressTableName + " ([address]) values ('" + escapeSql(address) + "')";
                } else {
                    sql = "update " + serverAddressTableName + " set [address]='" + escapeSql(address) + "'";
                }
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);
                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0) {
                    log.Error("update DB version failure");
                }
                connection.Close();
            } catch (Exception e) {
                log.Error("update DB version failure: " + e);
            }
        }

        /// <summary>
        /// Runs the read on the handler thread and then returns rw.result. This relies on
        /// sendAction finishing the action before it returns, so the value is ready by then.
        /// ResultWrapper carries the value out of the lambda.
        /// </summary>
        public string getServerAddress() {
            ResultWrapper<string> rw = new ResultWrapper<string>();

            mHandler.sendAction(() => {
                rw.result = getServerAddress_priv();
            });
            return rw.result;
        }
        /// <summary>
        /// Returns the first row's address: the seeded empty string on a fresh file, null if the
        /// table has no rows, and the empty string if the query throws.
        /// </summary>
        private string getServerAddress_priv() {
            string result = string.Empty;
            try {
                string selectSql = "select * from " + serverAddressTableName;
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(selectSql, connection);
                connection.Open();
                result = (string)command.ExecuteScalar();
                connection.Close();
            } catch (Exception e) {
                log.Error("error: " + e);
            }
            return result;
        }

        /// <summary>
        /// Drops a whole table. The name is concatenated without escaping, and the only callers
        /// pass this class's own table-name fields. Returns true when ExecuteNonQuery reports zero
        /// or more and false on a negative count or an exception. reCreateScheduleTable recreates
        /// its table only on true.
        /// </summary>
        bool delTableByTableName(string tableName)
        {
            try
            {
                string sql = "drop table " + tableName;
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);
                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected < 0)
                {
                    log.Error("fail to del table: " + tableName);
                }
                connection.Close();
                return rowsAffected >= 0;
            }
            catch (Exception e)
            {
                log.Error("del table: " + tableName + ", exception: " + e);
                return false;
            }
        }

        /// <summary>
        /// Empties the room configuration table and, when asked, the entire call history too. Only
        /// a negative count is logged, so clearing an already empty table is silent. The INSERT
        /// path of updateGalvelioRoomConfig_priv uses this to keep the table at one row.
        /// </summary>
        void clearGalvelioRoomConfig_priv(bool clearCallRecord)
        {
            try
            {
                string tablename = galvelioRoomConfigTableName;
                string sql = "delete * from " + tablename;
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);
                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected < 0)
                {
                    log.Error("clear GalvelioRoomConfig failure");
                }
                connection.Close();
                if (clearCallRecord)
                {
                    // Call history is cleared inside the same action, right after the config rows,
                    // not queued behind it.
                    clearAllCallRecordInfo_priv();
                }
            }
            catch (Exception e)
            {
                log.Error("clear GalvelioRoomConfig exception: " + e);
            }
        }

        /// <summary>
        /// Writes with clearCallRecord true, so a config with a new serial number also wipes call
        /// history. waitDone true runs the write through sendAction, the same call getServerAddress
        /// waits on; false queues it with postAction.
        /// </summary>
        public void updateNemoRoomConfig(DBNemoRoomConfig config, bool waitDone = false) {
            if (waitDone) {
                mHandler.sendAction(() => {
                    updateGalvelioRoomConfig_priv(config, true);
                });
            } else {
                mHandler.postAction(() => {
                    updateGalvelioRoomConfig_priv(config, true);
                });
            }
        }

        /// <summary>
        /// Stores the room configuration as the table's only row. A serial number already present
        /// is updated in place, with every field written as a literal. A new serial number first
        /// empties the table (and, with clearCallRecord, the call history), then inserts. Switching
        /// SN from A to B therefore leaves one row, B, never two.
        /// </summary>
        private void updateGalvelioRoomConfig_priv(DBNemoRoomConfig config, bool clearCallRecord = true)
        {
            try
            {
                string tablename = galvelioRoomConfigTableName;

                string sql = "";
                string id = config.mSerialNumber;
                bool isOld = IsEntryExisting(tablename, "SN", config.mSerialNumber);
                // In this UPDATE text, booleans are written through bool.ToString as True or False
                // and integers as plain digits. Strings go through escapeSql, so null text fields
                // are stored as empty strings.
                if (isOld)
                {
                    sql = "update " + tablename + " set [swversion]='" + escapeSql(config.mSwVersion) + "',[hwversion]='" + escapeSql(config.mHwVersion) + "',[devicename]='" + escapeSql(config.mDeviceName) + "',[devicenumber]='" + escapeSql(config.mDeviceNumber) + "',[serverAddress]='" + escapeSql(config.mServerAddress) + "',[videoinputDev]='" + escapeSql(config.mVideoInputDev) + "',[audioinputDev]='" + escapeSql(config.mAudioInputDev) + "',[audiooutputDev]='" + escapeSql(config.mAudioOutputDev) + "',[language]='" + escapeSql(config.mLanguage) + "',[autoanswer]=" + config.mAutoAnswer + "" +
                      ",[isdhcp]=" + config.mIsDhcp + ",[ipaddress]='" + escapeSql(config.mIpAddress) + "',[gateway]='" + escapeSql(config.mGateway) + "',[submask]=" + config.mSubMask + ",[dns1]='" + escapeSql(config.mDns1) + "',[dns2]='" + escapeSql(config.mDns2) + "',[volume]=" + config.mVolmueValue + ",[oobflag]=" + config.mOOBFlag + ",[cameraAutoSwitchFlag]=" + config.mCameraAutoSwitchFlag + ",[dotDisturbIncall]=" + config.mDotDisturbIncall + ",[feccClosed]=" + config.mFeccControlOpened + ",[Screenoffset_left]=" + config.mScreenoffset_left + ",[Screenoffset_top]=" + config.mScreenoffset_top + ",[Screenoffset_width]=" + config.mScreenoffset_width + ",[Screenoffset_height]=" + config.mScreenoffset_height + ",[layoutmode]='" + escapeSql(config.mLayoutmodeCount) + "',[layoutbasemode]=" + config.mLayoutBaseMode + ",[mIsProxySet]=" + config.mIsProxySet + ",[mProxyDomain]='" + escapeSql(config.mProxyDomain) + "',[mProxyPort]=" + config.mProxyPort + ",[mProxyAuthMode]='" + escapeSql(config.mProxyAuthMode) + "',[mIsUdpForwardSet]=" + config.mIsUdpForwardSet + ",[mForwardDomain]='" + escapeSql(config.mForwardDomain) + "',[mForwarPort]=" + config.mForwarPort + ",[mDVIorVGA]='" + escapeSql(config.mDVIorVGA) + "',[mMainWindowScreenIndex]=" + config.mMainWindowScreenIndex + ",[mMEHardSupportTouch]=" + config.mMEHardSupportTouch + ",[mSoftKeyboradOpen]=" + config.mSoftKeyboradOpen + ",[mStartupOnReboot]=" + config.mStartupOnReboot + ",[mEnabledAEDumper]=" + config.mEnabledAEDumper + ",[mLocalViewMirror]=" + config.mLocalViewMirror + ",[mSysSleepTime]=" + config.mSysSleepTime + ",[mScreenSaversTime]=" + config.mScreenSaversTime + ",[mOpen4KTest]=" + config.mOpen4KTest + ",[mInput1ECEnable]=" + config.mInput1ECEnable + ",[mInput1MusicEnable]=" + config.mInput1MusicEnable + ",[mInput2Open]=" + config.mInput2Open + ",[mInput2MusicEnable]=" + config.mInput2MusicEnable + ",[mInput2MixOutput]=" + config.mInput2MixOutput + ",[mCustomerServiceGalvelio]='" + escapeSql(config.mCustomerServiceNemo) + "',[mCustomerServicePhone]='" + escapeSql(config.mCustomerServicePhone) +
                      "',[mRecordingNotify]=" + config.mRecordingNotify + ",[mAPPassword]='" + escapeSql(config.mAPPassword) + "',[mAPIsOpened]=" + config.mAPIsOpened +
                      ",[mIsSocks5ProxySet]=" + config.mIsSocks5ProxySet + ",[mSock5ProxyDomain]='" + escapeSql(config.mSock5ProxyDomain) + "',[mSock5ProxyPort]=" + config.mSock5ProxyPort + ",[mSock5Username]='" + escapeSql(config.mSock5Username) + "',[mSock5Password]='" + escapeSql(config.mSock5Password) + "',[mOnlyShowChairman]=" + config.mOnlyShowChairman + ",[mDisplayNameSizeIndex]=" + config.mDisplayNameSizeIndex + " where SN='" + escapeSql(id) + "'";
                }
                else
                {
                    // Runs before the INSERT, on its own connection, so the table is empty when
                    // the new row goes in and the SN primary key cannot collide.
                    clearGalvelioRoomConfig_priv(clearCallRecord);

                    sql = "insert into " + tablename + " ([SN], [swversion], [hwversion], [devicename], [devicenumber], [serverAddress], [videoinputDev], [audioinputDev], [audiooutputDev], [language], [autoanswer], [isdhcp],[ipaddress],[gateway],[submask],[dns1],[dns2],[volume],[oobflag],[cameraAutoSwitchFlag],[dotDisturbIncall],[feccClosed]"
                        + ",[Screenoffset_left],[Screenoffset_top],[Screenoffset_width],[Screenoffset_height],[layoutmode],[layoutbasemode]"
                        + ",[mIsProxySet],[mProxyDomain],[mProxyPort],[mProxyAuthMode],[mIsUdpForwardSet],[mForwardDomain],[mForwarPort]"
                        + ",[mDVIorVGA],[mMainWindowScreenIndex],[mMEHardSupportTouch],[mSoftKeyboradOpen],[mStartupOnReboot],[mEnabledAEDumper],[mLocalViewMirror],[mSysSleepTime],[mScreenSaversTime],[mOpen4KTest],[mInput1ECEnable],[mInput1MusicEnable],[mInput2Open],[mInput2MusicEnable],[mInput2MixOutput]"
                        + ",[mCustomerServiceGalvelio],[mCustomerServicePhone],[mRecordingNotify],[mAPPassword],[mAPIsOpened],[mIsSocks5ProxySet],[mSock5ProxyDomain],[mSock5ProxyPort],[mSock5Username],[mSock5Password],[mOnlyShowChairman],[mDisplayNameSizeIndex]) values (@key,@swversion,@hwversion,@devicename,@devicenumber,@serverAddress,@videoinputDev,@audioinputDev,@audiooutputDev,@language,@autoanswer,"
                        + "@isdhcp,@ipaddress,@gateway,@submask,@dns1,@dns2,@volume,@oobflag,@cameraAutoSwitchFlag,@dotDisturbIncall,@feccClosed"
                        + ",@Screenoffset_left,@Screenoffset_top,@Screenoffset_width,@Screenoffset_height,@layoutmode,@layoutbasemode"
                        + ",@mIsProxySet,@mProxyDomain,@mProxyPort,@mProxyAuthMode,@mIsUdpForwardSet,@mForwardDomain,@mForwarPort,"
                        + "@mDVIorVGA,@mMainWindowScreenIndex,@mMEHardSupportTouch,@mSoftKeyboradOpen,@mStartupOnReboot,@mEnabledAEDumper,@mLocalViewMirror,@mSysSleepTime,@mScreenSaversTime,@mOpen4KTest,@mInput1ECEnable,@mInput1MusicEnable,@mInput2Open,@mInput2MusicEnable,@mInput2MixOutput,"
                        + "@mCustomerServiceGalvelio,@mCustomerServicePhone,@mRecordingNotify,@mAPPassword,@mAPIsOpened,@mIsSocks5ProxySet,@mSock5ProxyDomain,@mSock5ProxyPort,@mSock5Username,@mSock5Password,@mOnlyShowChairman,@mDisplayNameSizeIndex)";
                }
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);

                // These parameters fill the INSERT's placeholders by position. A column added to
                // the INSERT list must get its AddWithValue call at the same place in this
                // sequence.
                command.Parameters.AddWithValue("@key", id);
                command.Parameters.AddWithValue("@swversion", config.mSwVersion);
                command.Parameters.AddWithValue("@hwversion", config.mHwVersion);
                command.Parameters.AddWithValue("@devicename", config.mDeviceName);
                command.Parameters.AddWithValue("@devicenumber", config.mDeviceNumber);
                command.Parameters.AddWithValue("@serverAddress", config.mServerAddress);
                command.Parameters.AddWithValue("@videoinputDev", config.mVideoInputDev);
                command.Parameters.AddWithValue("@audioinputDev", config.mAudioInputDev);
                command.Parameters.AddWithValue("@audiooutputDev", config.mAudioOutputDev);
                command.Parameters.AddWithValue("@language", config.mLanguage);
                command.Parameters.AddWithValue("@autoanswer", config.mAutoAnswer);
                command.Parameters.AddWithValue("@isdhcp", config.mIsDhcp);
                command.Parameters.AddWithValue("@ipaddress", config.mIpAddress);
                command.Parameters.AddWithValue("@gateway", config.mGateway);
                command.Parameters.AddWithValue("@submask", config.mSubMask);
                command.Parameters.AddWithValue("@dns1", config.mDns1);
                command.Parameters.AddWithValue("@dns2", config.mDns2);
                command.Parameters.AddWithValue("@volume", config.mVolmueValue);
                command.Parameters.AddWithValue("@oobflag", config.mOOBFlag);
                command.Parameters.AddWithValue("@cameraAutoSwitchFlag", config.mCameraAutoSwitchFlag);
                command.Parameters.AddWithValue("@dotDisturbIncall", config.mDotDisturbIncall);
                command.Parameters.AddWithValue("@feccClosed", config.mFeccControlOpened);
                command.Parameters.AddWithValue("@Screenoffset_left", config.mScreenoffset_left);
                command.Parameters.AddWithValue("@Screenoffset_top", config.mScreenoffset_top);
                command.Parameters.AddWithValue("@Screenoffset_width", config.mScreenoffset_width);
                command.Parameters.AddWithValue("@Screenoffset_height", config.mScreenoffset_height);
                command.Parameters.AddWithValue("@layoutmode", config.mLayoutmodeCount);
                command.Parameters.AddWithValue("@layoutbasemode", config.mLayoutBaseMode);

                command.Parameters.AddWithValue("@mIsProxySet", config.mIsProxySet);
                command.Parameters.AddWithValue("@mProxyDomain", config.mProxyDomain);
                command.Parameters.AddWithValue("@mProxyPort", config.mProxyPort);
                command.Parameters.AddWithValue("@mProxyAuthMode", config.mProxyAuthMode);
                command.Parameters.AddWithValue("@mIsUdpForwardSet", config.mIsUdpForwardSet);
                command.Parameters.AddWithValue("@mForwardDomain", config.mForwardDomain);
                command.Parameters.AddWithValue("@mForwarPort", config.mForwarPort);
                command.Parameters.AddWithValue("@mDVIorVGA", config.mDVIorVGA);
                command.Parameters.AddWithValue("@mMainWindowScreenIndex", config.mMainWindowScreenIndex);
                command.Parameters.AddWithValue("@mMEHardSupportTouch", config.mMEHardSupportTouch);
                command.Parameters.AddWithValue("@mSoftKeyboradOpen", config.mSoftKeyboradOpen);
                command.Parameters.AddWithValue("@mStartupOnReboot", config.mStartupOnReboot);
                command.Parameters.AddWithValue("@mEnabledAEDumper", config.mEnabledAEDumper);
                command.Parameters.AddWithValue("@mLocalViewMirror", config.mLocalViewMirror);
                command.Parameters.AddWithValue("@mSysSleepTime", config.mSysSleepTime);
                command.Parameters.AddWithValue("@mScreenSaversTime", config.mScreenSaversTime);
                command.Parameters.AddWithValue("@mOpen4KTest", config.mOpen4KTest);
                command.Parameters.AddWithValue("@mInput1ECEnable", config.mInput1ECEnable);
                command.Parameters.AddWithValue("@mInput1MusicEnable", config.mInput1MusicEnable);
                command.Parameters.AddWithValue("@mInput2Open", config.mInput2Open);
                command.Parameters.AddWithValue("@mInput2MusicEnable", config.mInput2MusicEnable);
                command.Parameters.AddWithValue("@mInput2MixOutput", config.mInput2MixOutput);
                command.Parameters.AddWithValue("@mCustomerServiceGalvelio", config.mCustomerServiceNemo);
                command.Parameters.AddWithValue("@mCustomerServicePhone", config.mCustomerServicePhone);
                command.Parameters.AddWithValue("@mRecordingNotify", config.mRecordingNotify);
                command.Parameters.AddWithValue("@mAPPassword", config.mAPPassword);
                command.Parameters.AddWithValue("@mAPIsOpened", config.mAPIsOpened);
                command.Parameters.AddWithValue("@mIsSocks5ProxySet", config.mIsSocks5ProxySet);
                command.Parameters.AddWithValue("@mSock5ProxyDomain", config.mSock5ProxyDomain);
                command.Parameters.AddWithValue("@mSock5ProxyPort", config.mSock5ProxyPort);
                command.Parameters.AddWithValue("@mSock5Username", config.mSock5Username);
                command.Parameters.AddWithValue("@mSock5Password", config.mSock5Password);
                command.Parameters.AddWithValue("@mOnlyShowChairman", config.mOnlyShowChairman);
                command.Parameters.AddWithValue("@mDisplayNameSizeIndex", config.mDisplayNameSizeIndex);

                // The connection is opened only after all parameters are bound, so a failure while
                // building the command never leaves a connection open.
                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0)
                {
                    log.Error("add/update user(" + id + ") failure");
                }
                connection.Close();
            }
            catch (Exception e)
            {
                log.Error("update user exception: " + e);
            }
        }



        /// <summary>
        /// Reads the first row of the room configuration table on the caller's thread. Returns null
        /// when the table is empty or the row cannot be read. Columns from cameraAutoSwitchFlag on
        /// are read only if present; any absence sets hasMissingColumns. The table is then dropped,
        /// recreated with the full schema and the row written back, so fields that had no column
        /// keep DBNemoRoomConfig's defaults.
        /// </summary>
        public DBNemoRoomConfig getNemoRoomConfig()
        {
            try
            {
                string selectSql = "select * from " + galvelioRoomConfigTableName;
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbDataAdapter myadapter = new OleDbDataAdapter(selectSql, connection);
                DataSet ds = new DataSet();
                myadapter.Fill(ds, galvelioRoomConfigTableName);
                connection.Close();
                if (ds.Tables[galvelioRoomConfigTableName].Rows.Count > 0)
                {
                    // Only the first row is used. updateGalvelioRoomConfig_priv keeps at most one
                    // row, so there is normally nothing else to read.
                    DataRow dr = ds.Tables[galvelioRoomConfigTableName].Rows[0];
                    DBNemoRoomConfig info = new DBNemoRoomConfig();
                    bool hasMissingColumns = false;
                    try
                    {
                        // The columns up to oobflag are read without checks. A DBNull or a missing
                        // column among them throws, and the catch below leads to a null return
                        // instead of a partial config.
                        info.mSerialNumber = (string)dr["SN"];
                        info.mSwVersion = (string)dr["swversion"];
                        info.mHwVersion = (string)dr["hwversion"];
                        info.mDeviceName = (string)dr["devicename"];
                        info.mDeviceNumber = (string)dr["devicenumber"];
                        info.mServerAddress = (string)dr["serverAddress"];
                        info.mVideoInputDev = (string)dr["videoinputDev"];
                        info.mAudioInputDev = (string)dr["audioinputDev"];
                        info.mAudioOutputDev = (string)dr["audiooutputDev"];
                        info.mLanguage = (string)dr["language"];
                        info.mAutoAnswer = (int)dr["autoanswer"];

                        info.mIsDhcp = (bool)dr["isdhcp"];
                        info.mIpAddress = (string)dr["ipaddress"];
                        info.mGateway = (string)dr["gateway"];
                        info.mSubMask = (int)dr["submask"];
                        info.mDns1 = (string)dr["dns1"];
                        info.mDns2 = (string)dr["dns2"];

                        info.mVolmueValue = (int)dr["volume"];
                        info.mOOBFlag = (bool)dr["oobflag"];

                        // Each optional column is checked before it is cast, so an older table
                        // with fewer columns still yields a config and triggers the rebuild.
                        if (dr.Table.Columns.Contains("cameraAutoSwitchFlag"))
                        {
                             info.mCameraAutoSwitchFlag = (int)dr["cameraAutoSwitchFlag"]; 
                        }
                        else
                        {
                            hasMissingColumns = true;
                        }

                        if (dr.Table.Columns.Contains("dotDisturbIncall"))
                        {
                            info.mDotDisturbIncall = (bool)dr["dotDisturbIncall"];
                        }
                        else
                        {
                            hasMissingColumns = true;
                        }

                        if (dr.Table.Columns.Contains("feccClosed"))
                        {
                            info.mFeccControlOpened = (bool)dr["feccClosed"];
                        }
                        else
                        {
                            hasMissingColumns = true;
                        }

                        if (dr.Table.Columns.Contains("Screenoffset_left"))
                        {
                            info.mScreenoffset_left = (int)dr["Screenoffset_left"];
                        }
                        else
                        {
                            hasMissingColumns = true;
                        }

                        if (dr.Table.Columns.Contains("Screenoffset_top"))
                        {
                            info.mScreenoffset_top = (int)dr["Screenoffset_top"];
                        }
                        else
                        {
                            hasMissingColumns = true;
                        }


                        if (dr.Table.Columns.Contains("Screenoffset_width"))
                        {
                            info.mScreenoffset_width = (int)dr["Screenoffset_width"];
                        }
                        else
                        {
                            hasMissingColumns = true;
                        }


                        if (dr.Table.Columns.Contains("Screenoffset_height"))
                        {
                            info.mScreenoffset_height = (int)dr["Screenoffset_height"];
                        }
                        else
                        {
                            hasMissingColumns = true;
                        }

                        if (dr.Table.Columns.Contains("layoutmode"))
                        {
                            info.mLayoutmodeCount = (string)dr["layoutmode"];
                        }
                        else
                        {
                            hasMissingColumns = true;
                        }

                        if (dr.Table.Columns.Contains("layoutbasemode"))
                        {
                            info.mLayoutBaseMode = (int)dr["layoutbasemode"];
                        }
                        else
                        {
                            hasMissingColumns = true;
                        }

                        // One check guards seven columns. A table that has mIsProxySet is taken to
                        // have the rest of that group.
                        if (dr.Table.Columns.Contains("mIsProxySet"))
                        {
                            info.mIsProxySet = (bool)dr["mIsProxySet"];
                            info.mProxyDomain = (string)dr["mProxyDomain"];
                            info.mProxyPort = (int)dr["mProxyPort"];
                            info.mProxyAuthMode = (string)dr["mProxyAuthMode"];

                            info.mIsUdpForwardSet = (bool)dr["mIsUdpForwardSet"];
                            info.mForwardDomain = (string)dr["mForwardDomain"];
                            info.mForwarPort = (int)dr["mForwarPort"];
                        }
                        else
                        {
                            hasMissingColumns = true;
                        }
                        if (dr.Table.Columns.Contains("mDVIorVGA"))
                        {
                            info.mDVIorVGA = (string)dr["mDVIorVGA"];
                        }
                        else
                        {
                            hasMissingColumns = true;
                        }
                        // The same pattern applies here: one marker column guards itself and the
                        // three columns after it.
                        if (dr.Table.Columns.Contains("mMainWindowScreenIndex"))
                        {
                            info.mMainWindowScreenIndex = (int)dr["mMainWindowScreenIndex"];
                            info.mMEHardSupportTouch = (bool)dr["mMEHardSupportTouch"];
                            info.mSoftKeyboradOpen = (bool)dr["mSoftKeyboradOpen"];
                            info.mStartupOnReboot = (bool)dr["mStartupOnReboot"];
                        }
                        else
                        {
                            hasMissingColumns = true;
                        }

                        if (dr.Table.Columns.Contains("mEnabledAEDumper"))
                        {
                            info.mEnabledAEDumper = (bool)dr["mEnabledAEDumper"];
                        }
                        else
                        {
                            hasMissingColumns = true;
                        }
                        if (dr.Table.Columns.Contains("mLocalViewMirror"))
                        {
                            info.mLocalViewMirror = (bool)dr["mLocalViewMirror"];
                        }
                        else
                        {
                            hasMissingColumns = true;
                        }
                        if (dr.Table.Columns.Contains("mSysSleepTime"))
                        {
                            info.mSysSleepTime = (int)dr["mSysSleepTime"];
                            info.mScreenSaversTime = (int)dr["mScreenSaversTime"];
                        }
                        else
                        {
                            hasMissingColumns = true;
                        }

                        if (dr.Table.Columns.Contains("mOpen4KTest"))
                        {
                            info.mOpen4KTest = (bool)dr["mOpen4KTest"];
                        }
                        else
                        {
                            hasMissingColumns = true;
                        }
                        if (dr.Table.Columns.Contains("mInput1ECEnable"))
                        {
                            info.mInput1ECEnable = (bool)dr["mInput1ECEnable"];
                            info.mInput1MusicEnable = (bool)dr["mInput1MusicEnable"];
                            info.mInput2Open = (bool)dr["mInput2Open"];
                            info.mInput2MusicEnable = (bool)dr["mInput2MusicEnable"];
                            info.mInput2MixOutput = (bool)dr["mInput2MixOutput"];
                        }
                        else
                        {
                            hasMissingColumns = true;
                        }
                        if (dr.Table.Columns.Contains("mCustomerServiceGalvelio"))
                        {
                            info.mCustomerServiceNemo = (string)dr["mCustomerServiceGalvelio"];
                            info.mCustomerServicePhone = (string)dr["mCustomerServicePhone"];
                        }
                        else
                        {
                            hasMissingColumns = true;
                        }
                        if (dr.Table.Columns.Contains("mRecordingNotify"))
                        {
                            info.mRecordingNotify = (bool)dr["mRecordingNotify"];
                        }
                        else
                        {
                            hasMissingColumns = true;
                        }
                        // One marker guards seven columns: the access-point password and flag and
                        // the five SOCKS5 fields.
                        if (dr.Table.Columns.Contains("mAPPassword"))
                        {
                            info.mAPPassword = (string)dr["mAPPassword"];
                            info.mAPIsOpened = (bool)dr["mAPIsOpened"];

                            info.mIsSocks5ProxySet = (bool)dr["mIsSocks5ProxySet"];
                            info.mSock5ProxyDomain = (string)dr["mSock5ProxyDomain"];
                            info.mSock5ProxyPort = (int)dr["mSock5ProxyPort"];
                            info.mSock5Username = (string)dr["mSock5Username"];
                            info.mSock5Password = (string)dr["mSock5Password"];
                        }
                        else
                        {
                            hasMissingColumns = true;
                        }
                        if (dr.Table.Columns.Contains("mOnlyShowChairman"))
                        {
                            info.mOnlyShowChairman = (bool)dr["mOnlyShowChairman"];
                        }
                        else
                        {
                            hasMissingColumns = true;
                        }
                        if (dr.Table.Columns.Contains("mDisplayNameSizeIndex"))
                        {
                            info.mDisplayNameSizeIndex = (int)dr["mDisplayNameSizeIndex"];
                        }
                        else
                        {
                            hasMissingColumns = true;
                        }
                        // The rebuild runs inline on the calling thread. The write-back passes
                        // clearCallRecord false, so call history is never touched. The drop's
                        // result is not checked before the table is recreated.
                        if (hasMissingColumns)
                        {
                            delTableByTableName(galvelioRoomConfigTableName);
                            createGalvelioRoomConfigTable();
                            // The table was just dropped and recreated empty, so IsEntryExisting
                            // returns false and this takes the INSERT path, writing every field of
                            // info.
                            updateGalvelioRoomConfig_priv(info,false);
                        }
                        // The object returned is the same one that was written back, so it matches
                        // the stored row after a rebuild.
                        return info;
                    }
                    catch (Exception e)
                    {
                        log.Error("fill DBGalvelioRoomConfig error: " + e);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("DBGalvelioRoomConfig error: " + e);
            }
            return null;
        }

        /// <summary>
        /// Queues the clearing of all camera presets on the handler and returns without waiting.
        /// </summary>
        public void clearCameraPreset()
        {
            mHandler.postAction(() =>
            {
                clearCameraPreset_priv();
            });
        }

        /// <summary>
        /// Deletes every preset row. An already empty table returns 0 and is logged as a failure.
        /// </summary>
        private void clearCameraPreset_priv()
        {
            try
            {
                string tablename = cameraPresetTableName;
                OleDbConnection connection = new OleDbConnection(connectionString);
                connection.Open();
                string sql = "delete from " + tablename;
                OleDbCommand command = new OleDbCommand(sql, connection);
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0)
                {
                    log.Error("clear cameraPresetTable failure");
                }
                connection.Close();
            }
            catch (Exception e)
            {
                log.Error("clear cameraPresetTable exception: " + e);
            }
        }

        /// <summary>
        /// Queues the delete. index -1 removes every preset of the location; any other index
        /// removes one preset.
        /// </summary>
        public void delCameraPreSet(string location, int index)
        {
            mHandler.postAction(() =>
            {
                delCameraPreset_priv(location, index);
            });
        }

        /// <summary>
        /// index -1 deletes every preset of the location through the separate location column. Any
        /// other index deletes the single row whose key is location-index: location "front" with
        /// index 3 matches the key "front-3".
        /// </summary>
        private void delCameraPreset_priv(string location, int index)
        {
            try
            {
                string tablename = cameraPresetTableName;
                OleDbConnection connection = new OleDbConnection(connectionString);
                connection.Open();
                string sql = string.Empty;

                if (index == -1)
                {
                    sql = "delete from " + tablename + " where location='" + escapeSql(location) + "'";
                }
                else
                {
                    // Only the location part needs escaping; the dash and the integer index cannot
                    // contain quotes. The stored key holds the raw location, and the escaped
                    // literal compares equal to it.
                    sql = "delete from " + tablename + " where locationAndIndex='" + escapeSql(location) + "-" + index + "'";
                }
                
                OleDbCommand command = new OleDbCommand(sql, connection);
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0)
                {
                    log.Error("delete cameraPreset (" + location + "," + index + ") failure");
                }
                connection.Close();
            }
            catch (Exception e)
            {
                log.Error("delete cameraPreset exception: " + e);
            }
        }

        /// <summary>
        /// Queues the preset upsert on the handler and returns without waiting.
        /// </summary>
        public void updateCameraPreset(string location, int index, DBCameraPresetInfo config)
        {
            mHandler.postAction(() =>
            {
                updateCameraPreset_priv(location, index, config);
            });
        }

        /// <summary>
        /// Upserts one preset under the key location + "-" + index. Pan, tilt and zoom are
        /// integers, and imagePath is text holding the path of the picture captured for the
        /// position.
        /// </summary>
        private void updateCameraPreset_priv(string location, int index, DBCameraPresetInfo config)
        {
            try
            {
                string tablename = cameraPresetTableName;

                string sql = "";
                // Example: location "rear" with index 0 gives the key "rear-0", the same text
                // delCameraPreset_priv builds for that pair.
                string id = location + "-" + index;
                bool isOld = IsEntryExisting(tablename, "locationAndIndex", id);
                if (isOld)
                {
                    sql = "update " + tablename + " set [location]='" + escapeSql(location) + "',[index]=" + index + ",[panPos]=" + config.mCameraPanPos + "" +
                      ",[tiltPos]=" + config.mCameraTiltPos + ",[zoomPos]=" + config.mCameraZoomPos + ",[imagePath]='" + escapeSql(config.mCurPosImageCapturePath) + "' where locationAndIndex='" + escapeSql(id) + "'";
                }
                else
                {
                    sql = "insert into " + tablename + " ([locationAndIndex], [location], [index], [panPos], [tiltPos], [zoomPos], [imagePath]) values " +
                        "(@key,@location,@index,@panPos,@tiltPos,@zoomPos,@imagePath)";
                }
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);

                // Parameters fill the INSERT placeholders by position: key, location, index, pan,
                // tilt, zoom, image path.
                command.Parameters.AddWithValue("@key", id);
                command.Parameters.AddWithValue("@location", location);
                command.Parameters.AddWithValue("@index", index);
                command.Parameters.AddWithValue("@panPos", config.mCameraPanPos);
                command.Parameters.AddWithValue("@tiltPos", config.mCameraTiltPos);
                command.Parameters.AddWithValue("@zoomPos", config.mCameraZoomPos);
                command.Parameters.AddWithValue("@imagePath", config.mCurPosImageCapturePath);

                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0)
                {
                    log.Error("add/update CameraPreset (" + id + ") failure");
                }
                connection.Close();
            }
            catch (Exception e)
            {
                log.Error("update CameraPreset exception: " + e);
            }
        }

        /// <summary>
        /// Groups all presets into location → index → info. Returns null, not an empty map, when
        /// the table has no rows or the read fails. A row with a DBNull field is logged and
        /// skipped. Two rows sharing location and index write into the same info object, the later
        /// row's values winning.
        /// </summary>
        public Dictionary<string, Dictionary<int, DBCameraPresetInfo>> getCameraPresetDict()
        {
            Dictionary<string, Dictionary<int, DBCameraPresetInfo>> cameraPresetDictionary = null;
            try
            {
                string selectSql = "select * from " + cameraPresetTableName;
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbDataAdapter myadapter = new OleDbDataAdapter(selectSql, connection);
                DataSet ds = new DataSet();
                myadapter.Fill(ds, cameraPresetTableName);
                connection.Close();
                if (ds.Tables[cameraPresetTableName].Rows.Count > 0)
                {
                    cameraPresetDictionary = new Dictionary<string, Dictionary<int, DBCameraPresetInfo>>();
                    foreach (DataRow dr in ds.Tables[cameraPresetTableName].Rows)
                    {
                        try
                        {
                            string location = (string)dr["location"];
                            // The separate location and index columns are read here, so grouping
                            // never depends on splitting the key text.
                            int index = (int)dr["index"];
                            Dictionary<int, DBCameraPresetInfo> cameraPreset = null;
                            if (cameraPresetDictionary.ContainsKey(location))
                            {
                                cameraPreset = cameraPresetDictionary[location];
                            }
                            else
                            {
                                cameraPreset = new Dictionary<int, DBCameraPresetInfo>();
                                cameraPresetDictionary.Add(location, cameraPreset);
                            }
                            DBCameraPresetInfo info = null;
                            if (cameraPreset.ContainsKey(index))
                            {
                                info = cameraPreset[index];
                            }
                            else
                            {
                                info = new DBCameraPresetInfo();
                                cameraPreset.Add(index, info);
                            }

                            info.mCameraPanPos = (int)dr["panPos"];
                            info.mCameraTiltPos = (int)dr["tiltPos"];
                            info.mCameraZoomPos = (int)dr["zoomPos"];
                            info.mCurPosImageCapturePath = (string)dr["imagePath"];

                        }
                        catch (Exception e)
                        {
                            log.Error("fill DBCameraPresetInfo error: " + e);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("getCameraPresetDict error: " + e);
            }
            return cameraPresetDictionary;
        }

        /// <summary>
        /// Deletes every camera setting row on the caller's thread, not through the handler. An
        /// already empty table is logged as a failure.
        /// </summary>
        public void clearAllCameraSetting()
        {
            try
            {
                string tablename = cameraSettingTableName;
                OleDbConnection connection = new OleDbConnection(connectionString);
                connection.Open();
                string sql = "delete from " + tablename;
                OleDbCommand command = new OleDbCommand(sql, connection);
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0)
                {
                    log.Error("clear cameraSettingTable failure");
                }
                connection.Close();
            }
            catch (Exception e)
            {
                log.Error("clear cameraSettingTable exception: " + e);
            }
        }

        /// <summary>
        /// Deletes one camera's settings by key on the caller's thread. An unknown key only logs a
        /// failure.
        /// </summary>
        public void delCameraSetting(string KeyId)
        {
            try
            {
                string tablename = cameraSettingTableName;
                OleDbConnection connection = new OleDbConnection(connectionString);
                connection.Open();
                string sql = "delete from " + tablename + " where mCameraKeyId='" + escapeSql(KeyId) + "'";

                OleDbCommand command = new OleDbCommand(sql, connection);
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0)
                {
                    log.Error("delete cameraSetting (" + KeyId + ") failure");
                }
                connection.Close();
            }
            catch (Exception e)
            {
                log.Error("delete cameraSetting exception: " + e);
            }
        }

        /// <summary>
        /// Upserts one camera's settings on the caller's thread, keyed by mCameraKeyId. Existing
        /// rows are updated with literal values; booleans are written as True or False.
        /// </summary>
        public void updateCameraSetting(DBCameraParamSettingInfo config)
        {
            try
            {
                string tablename = cameraSettingTableName;

                string sql = "";
                bool isOld = IsEntryExisting(tablename, "mCameraKeyId", config.mCameraKeyId);
                if (isOld)
                {
                    sql = "update " + tablename + " set [mSaturation]=" + config.mSaturation + ",[mChroma]=" + config.mChroma + "" +
                      ",[mBrightness]=" + config.mBrightness + ",[mContrast]=" + config.mContrast + ",[mAcutance]=" + config.mAcutance + ",[mFlipVertical]=" + config.mFlipVertical
                      + " where mCameraKeyId='" + escapeSql(config.mCameraKeyId) + "'";
                }
                else
                {
                    sql = "insert into " + tablename + " ([mCameraKeyId], [mSaturation], [mChroma], [mBrightness], [mContrast], [mAcutance], [mFlipVertical]) values " +
                        "(@key,@mSaturation,@mChroma,@mBrightness,@mContrast,@mAcutance,@mFlipVertical)";
                }
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);

                // Parameters fill the INSERT's seven placeholders by position, starting with the
                // key.
                command.Parameters.AddWithValue("@key", config.mCameraKeyId);
                command.Parameters.AddWithValue("@mSaturation", config.mSaturation);
                command.Parameters.AddWithValue("@mChroma", config.mChroma);
                command.Parameters.AddWithValue("@mBrightness", config.mBrightness);
                command.Parameters.AddWithValue("@mContrast", config.mContrast);
                command.Parameters.AddWithValue("@mAcutance", config.mAcutance);
                command.Parameters.AddWithValue("@mFlipVertical", config.mFlipVertical);

                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0)
                {
                    log.Error("add/update CameraSetting (" + config.mCameraKeyId + ") failure");
                }
                connection.Close();
            }
            catch (Exception e)
            {
                log.Error("update CameraSetting exception: " + e);
            }
        }

        /// <summary>
        /// Returns every camera setting, or null when the table has no rows or the read fails. A
        /// row with a DBNull field is logged and skipped.
        /// </summary>
        public List<DBCameraParamSettingInfo> getAllCameraSetting()
        {
            List<DBCameraParamSettingInfo> cameraSettingList = null;
            try
            {
                string selectSql = "select * from " + cameraSettingTableName;
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbDataAdapter myadapter = new OleDbDataAdapter(selectSql, connection);
                DataSet ds = new DataSet();
                myadapter.Fill(ds, cameraSettingTableName);
                connection.Close();
                if (ds.Tables[cameraSettingTableName].Rows.Count > 0)
                {
                    cameraSettingList = new List<DBCameraParamSettingInfo>();
                    foreach (DataRow dr in ds.Tables[cameraSettingTableName].Rows)
                    {
                        try
                        {                           
                            DBCameraParamSettingInfo info = new DBCameraParamSettingInfo();
                            info.mCameraKeyId = (string)dr["mCameraKeyId"];
                            info.mSaturation = (int)dr["mSaturation"];
                            info.mChroma = (int)dr["mChroma"];
                            info.mBrightness = (int)dr["mBrightness"];
                            info.mContrast = (int)dr["mContrast"];
                            info.mAcutance = (int)dr["mAcutance"];
                            info.mFlipVertical = (bool)dr["mFlipVertical"];
                            cameraSettingList.Add(info);
                        }
                        catch (Exception e)
                        {
                            log.Error("fill DBCameraSettingInfo error: " + e);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("getCameraSettingDict error: " + e);
            }
            return cameraSettingList;
        }

        /// <summary>
        /// Creates the table mapping a microphone channel to a camera. The key
        /// micLocationAndChannel is micLocation + "-" + micChannel, and both parts are also stored
        /// separately, so a whole microphone location can be deleted and rows grouped without
        /// parsing the key. isPrimary marks the camera as the primary one for that channel.
        /// </summary>
        private void createCameraAutoSwitchTable()
        {
            try
            {
                Catalog cat = new Catalog();

                if (!File.Exists(mDBFile))
                {
                    // create access database
                    try
                    {
                        cat.Create(connectionString);
                    }
                    catch (Exception e)
                    {
                        log.Error("create access database failure: " + e);
                    }
                }


                if (!IsTableExisting(cameraAutoSwitchTableName))
                {
                    Connection cn = new Connection();
                    cn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = cn;

                    ADOX.Table tbl = new ADOX.Table();

                    tbl.Name = cameraAutoSwitchTableName;

                    ADOX.Column col1 = new ADOX.Column();
                    col1.Name = "micLocationAndChannel";
                    col1.Type = DataTypeEnum.adVarWChar;
                    col1.DefinedSize = 100;

                    // append to the columns collection
                    tbl.Columns.Append(col1, col1.Type, col1.DefinedSize);

                    // set the first column to the primary key
                    tbl.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, col1, null, null);

                    tbl.Columns.Append("micLocation", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("micChannel", DataTypeEnum.adInteger, 0);
                    tbl.Columns.Append("cameraLocation", DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("isPrimary", DataTypeEnum.adBoolean, 0);

                    cat.Tables.Append(tbl);

                    cn.Close();
                }
            }
            catch (Exception e)
            {
                log.Error("create Camera AutoSwitch table failure: ex" + e);
            }
        }

        /// <summary>
        /// Queues the clearing of every auto-switch mapping and returns without waiting.
        /// </summary>
        public void clearCameraAutoSwitchConfig()
        {
            mHandler.postAction(() =>
            {
                clearCameraAutoSwitchConfig_priv();
            });
        }
        /// <summary>
        /// Deletes every mapping row. An already empty table is logged as a failure.
        /// </summary>
        private void clearCameraAutoSwitchConfig_priv()
        {
            try
            {
                string tablename = cameraAutoSwitchTableName;
                OleDbConnection connection = new OleDbConnection(connectionString);
                connection.Open();
                string sql = "delete from " + tablename;
                OleDbCommand command = new OleDbCommand(sql, connection);
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0)
                {
                    log.Error("clear cameraPresetTable failure");
                }
                connection.Close();
            }
            catch (Exception e)
            {
                log.Error("clear cameraPresetTable exception: " + e);
            }
        }
        /// <summary>
        /// Queues the delete. micChannel -1 removes every mapping of the microphone location.
        /// </summary>
        public void delCameraAutoSwitch(string location, int micChannel)
        {
            mHandler.postAction(() =>
            {
                delCameraAutoSwitch_priv(location,micChannel);
            });
        }

        /// <summary>
        /// micChannel -1 deletes every mapping of the location through the micLocation column. Any
        /// other value deletes the one row keyed location-channel, e.g. location "desk" and channel
        /// 2 match "desk-2".
        /// </summary>
        private void delCameraAutoSwitch_priv(string location, int micChannel)
        {
            try
            {
                string tablename = cameraAutoSwitchTableName;
                OleDbConnection connection = new OleDbConnection(connectionString);
                connection.Open();
                string sql = string.Empty;

                if (micChannel == -1)
                {
                    sql = "delete from " + tablename + " where micLocation='" + escapeSql(location) + "'";
                }
                else
                {
                    sql = "delete from " + tablename + " where micLocationAndChannel='" + escapeSql(location) + "-" + micChannel + "'";
                }
                
                OleDbCommand command = new OleDbCommand(sql, connection);
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0)
                {
                    log.Error("delete Camera AutoSwitch (" + location + "," + micChannel + ") failure");
                }
                connection.Close();
            }
            catch (Exception e)
            {
                log.Error("delete Camera AutoSwitch exception: " + e);
            }
        }

        /// <summary>
        /// Queues the mapping upsert on the handler and returns without waiting.
        /// </summary>
        public void updateCameraAutoSwitch(string location, int micChannel, DBCameraAutoSwitchInfo info)
        {
            mHandler.postAction(() =>
            {
                updateCameraAutoSwitch_priv(location, micChannel, info);
            });
        }

        /// <summary>
        /// Upserts one microphone-channel mapping under the key location + "-" + micChannel,
        /// storing the camera location and whether it is the primary camera.
        /// </summary>
        private void updateCameraAutoSwitch_priv(string location, int micChannel, DBCameraAutoSwitchInfo info)
        {
            try
            {
                string tablename = cameraAutoSwitchTableName;

                string sql = "";
                string id = location + "-" + micChannel;
                bool isOld = IsEntryExisting(tablename, "micLocationAndChannel", id);
                if (isOld)
                {
                    sql = "update " + tablename + " set [micLocation]='" + escapeSql(location) + "',[micChannel]=" + micChannel + ",[cameraLocation]='" + escapeSql(info.mCameraLocation) + "',[isPrimary]=" + info.mIsPrimaryCamera + " where micLocationAndChannel='" + escapeSql(id) + "'";
                }
                else
                {
                    sql = "insert into " + tablename + " ([micLocationAndChannel], [micLocation], [micChannel], [cameraLocation], [isPrimary]) values " +
                        "(@key,@micLocation,@micChannel,@cameraLocation,@isPrimary)";
                }
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);

                // Parameters fill the INSERT's five placeholders by position: key, micLocation,
                // micChannel, cameraLocation, isPrimary.
                command.Parameters.AddWithValue("@key", id);
                command.Parameters.AddWithValue("@micLocation", location);
                command.Parameters.AddWithValue("@micChannel", micChannel);
                command.Parameters.AddWithValue("@cameraLocation", info.mCameraLocation);
                command.Parameters.AddWithValue("@isPrimary", info.mIsPrimaryCamera);

                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0)
                {
                    log.Error("add/update Camera AutoSwitch (" + id + ") failure");
                }
                connection.Close();
            }
            catch (Exception e)
            {
                log.Error("update Camera AutoSwitch exception: " + e);
            }
        }

        /// <summary>
        /// Groups all mappings into microphone location → channel → info. Returns null when the
        /// table is empty or the read fails. A row with a DBNull field is logged and skipped.
        /// </summary>
        public Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> getCameraAutoSwitchDict()
        {
            Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> cameraAutoSwitchDict = null;
            try
            {
                string selectSql = "select * from " + cameraAutoSwitchTableName;
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbDataAdapter myadapter = new OleDbDataAdapter(selectSql, connection);
                DataSet ds = new DataSet();
                myadapter.Fill(ds, cameraAutoSwitchTableName);
                connection.Close();
                if (ds.Tables[cameraAutoSwitchTableName].Rows.Count > 0)
                {
                    cameraAutoSwitchDict = new Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>>();
                    foreach (DataRow dr in ds.Tables[cameraAutoSwitchTableName].Rows)
                    {
                        try
                        {
                            string location = (string)dr["micLocation"];
                            int channel = (int)dr["micChannel"];
                            Dictionary<int, DBCameraAutoSwitchInfo> channelSwitches = null;
                            if (cameraAutoSwitchDict.ContainsKey(location))
                            {
                                channelSwitches = cameraAutoSwitchDict[location];
                            }
                            else
                            {
                                channelSwitches = new Dictionary<int, DBCameraAutoSwitchInfo>();
                                cameraAutoSwitchDict.Add(location, channelSwitches);
                            }
                            DBCameraAutoSwitchInfo info = null;
                            if (channelSwitches.ContainsKey(channel))
                            {
                                info = channelSwitches[channel];
                            }
                            else
                            {
                                info = new DBCameraAutoSwitchInfo();
                                channelSwitches.Add(channel, info);
                            }

                            info.mCameraLocation = (string)dr["cameraLocation"];
                            info.mIsPrimaryCamera = (bool)dr["isPrimary"];

                        }
                        catch (Exception e)
                        {
                            log.Error("fill DBCameraAutoSwitch error: " + e);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("getCameraAutoSwitchDict error: " + e);
            }
            return cameraAutoSwitchDict;
        }

        /// <summary>
        /// floor 0 inserts the 'floor' row and any other value updates it, so 0 is meant only for
        /// the seeding in createUtilityTable. Writing 0 again later would try to add a second
        /// 'floor' key.
        /// </summary>
        public void updateNotificationFloor(long floor) {
            // Written before returning: AccessMgr reads the floor back at once for the ACK.
            mHandler.sendAction(() => {
                updateNotificationFloor_priv(floor);
            });
        }
        /// <summary>
        /// utilityValue is a text column. The seed writes '0' as a quoted literal, while the update
        /// writes the number unquoted into that text column and matches the row by the fixed key
        /// 'floor'.
        /// </summary>
        private void updateNotificationFloor_priv(long floor) {
            try {
                string sql = "";
                if (floor == 0) {
                    sql = "insert into utility (utilityKey, utilityValue) values ('floor', '" + floor + "')";
                } else {
                    sql = "update utility set utilityValue = " + floor + " where utilityKey = 'floor'";
                }
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);
                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0) {
                    log.Error("update Notification failure");
                }
                connection.Close();
            } catch (Exception e) {
                log.Error("update Notification failure: " + e);
            }
        }

        /// <summary>
        /// Reads the 'floor' value on the caller's thread and parses it back to long. A missing row
        /// gives null, long.Parse throws, and the catch returns 0, the same value as the seed.
        /// </summary>
        public long getNotificationFloor() {
            long result = 0;
            try {
                string selectSql = "select utilityValue from utility where utilityKey = 'floor'";
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(selectSql, connection);
                connection.Open();
                result = long.Parse((string)command.ExecuteScalar());
                connection.Close();
            } catch (Exception e) {
                log.Error("error: " + e);
            }
            return result;
        }

        /// <summary>
        /// Queues the read and returns nothing. The list arrives only through
        /// mCallbacks.onDBGetLoginUserListResult, on the handler thread.
        /// </summary>
        public void getLoginUserList() {
            mHandler.postAction(() => {
                getLoginUserList_priv();
            });
        }
        /// <summary>
        /// Loads every saved login. Rows that fail a cast, or whose date text is not a number, are
        /// logged and left out. The callback still fires, with an empty list if the whole query
        /// failed.
        /// </summary>
        private List<DBLoginUserInfo> getLoginUserList_priv() {
            List<DBLoginUserInfo> users = new List<DBLoginUserInfo>();
            try {
                string selectSql = "select * from " + usersTableName;
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbDataAdapter myadapter = new OleDbDataAdapter(selectSql, connection);
                DataSet ds = new DataSet();
                myadapter.Fill(ds, usersTableName);
                connection.Close();
                foreach (DataRow dr in ds.Tables[usersTableName].Rows) {
                    try {
                        DBLoginUserInfo user = new DBLoginUserInfo();
                        user.userID = (string)dr["userID"];
                        user.storePassword = (bool)dr["storePassword"];
                        user.password = (string)dr["password"];
                        user.autoLogin = (bool)dr["autoLogin"];
                        // date is a text column, so it is parsed to long here. A non-numeric value
                        // throws and drops this row only.
                        user.date = long.Parse((string)dr["date"]);
                        users.Add(user);
                    } catch (Exception e) {
                        log.Error("fill userlist error: " + e);
                    }
                }
            } catch (Exception e) {
                log.Error("error: " + e);
            }
            mCallbacks.onDBGetLoginUserListResult(users);
            return users;
        }

        /// <summary>
        /// Queues the login upsert on the handler and returns without waiting.
        /// </summary>
        public void updateLoginUser(DBLoginUserInfo userInfo) {
            mHandler.postAction(() => {
                updateLoginUser_priv(userInfo);
            });
        }

        /// <summary>
        /// Upserts a saved login keyed by userID. An existing user is updated with literal values,
        /// booleans written as True or False and the escaped password. A new user gets the
        /// parameterised INSERT.
        /// </summary>
        private void updateLoginUser_priv(DBLoginUserInfo userInfo) {
            try {
                string tablename = usersTableName;

                string sql = "";
                string id = userInfo.userID;
                bool isOld = IsEntryExisting(tablename, "userID", userInfo.userID);
                if (isOld) {
                    sql = "update " + tablename + " set [storePassword]=" + userInfo.storePassword + ",[password]='" + escapeSql(userInfo.password) + "',[autoLogin]=" + userInfo.autoLogin + ",[date]=" + userInfo.date + " where userID='" + escapeSql(id) + "'";
                } else {
                    sql = "insert into " + tablename + " ([userID], [storePassword], [password], [autoLogin], [date]) values (@key,@storePassword,@password,@autoLogin,@date)";

                }
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);

                // Parameters fill the INSERT placeholders by position: userID, storePassword,
                // password, autoLogin, date.
                command.Parameters.AddWithValue("@key", id);
                command.Parameters.AddWithValue("@storePassword", userInfo.storePassword);
                command.Parameters.AddWithValue("@password", userInfo.password);
                command.Parameters.AddWithValue("@autoLogin", userInfo.autoLogin);
                command.Parameters.AddWithValue("@date", userInfo.date);

                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0) {
                    log.Error("add/update user(" + id + ") failure");
                }
                connection.Close();
            } catch (Exception e) {
                log.Error("update user exception: " + e);
            }
        }

        /// <summary>
        /// Queues the deletion of one login together with its call history.
        /// </summary>
        public void deleteLoginUser(string userID) {
            mHandler.postAction(() => {
                deleteLoginUser_priv(userID);
            });
        }
        /// <summary>
        /// Deletes the login, then clears that user's call history through the public method. That
        /// method queues the clear as a separate action behind this one instead of running it now.
        /// </summary>
        private void deleteLoginUser_priv(string userID) {
            try {
                string tablename = usersTableName;
                string sql = "delete from " + tablename + " where userID='" + escapeSql(userID) + "'";
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);
                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0) {
                    log.Error("delete user(" + userID + ") failure");
                }
                connection.Close();
                clearCallRecordInfoByUser(userID);
            } catch (Exception e) {
                log.Error("delete user exception: " + e);
            }
        }

        /// <summary>
        /// Queues the removal of every login and all call history.
        /// </summary>
        public void clearAllLoginUser() {
            mHandler.postAction(() => {
                clearAllLoginUser_priv();
            });
        }

        /// <summary>
        /// Clears all logins, then all call history in the same action. An empty users table is
        /// logged but does not stop the history clear.
        /// </summary>
        private void clearAllLoginUser_priv() {
            try {
                string tablename = usersTableName;
                string sql = "delete * from " + tablename;
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);
                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0) {
                    log.Error("clear users failure");
                }
                connection.Close();

                clearAllCallRecordInfo_priv();
            } catch (Exception e) {
                log.Error("clear users exception: " + e);
            }
        }

        /// <summary>
        /// Queues the lookup. The result arrives only through mCallbacks.onDBGetLoginUserResult.
        /// </summary>
        public void getLoginUser(string userID) {
            mHandler.postAction(() => {
                getLoginUser_priv(userID);
            });
        }
        /// <summary>
        /// Returns a DBLoginUserInfo with default fields when the user is unknown. The callback
        /// fires in every case, so an unknown user reaches it as an object whose fields were never
        /// filled.
        /// </summary>
        private DBLoginUserInfo getLoginUser_priv(string userID) {
            DBLoginUserInfo user = new DBLoginUserInfo();
            try {
                string selectSql = "select * from " + usersTableName + " where userID='" + escapeSql(userID) + "'";
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbDataAdapter myadapter = new OleDbDataAdapter(selectSql, connection);
                DataSet ds = new DataSet();
                myadapter.Fill(ds, usersTableName);
                connection.Close();
                foreach (DataRow dr in ds.Tables[usersTableName].Rows) {
                    try {
                        user.userID = (string)dr["userID"];
                        user.storePassword = (bool)dr["storePassword"];
                        user.password = (string)dr["password"];
                        user.autoLogin = (bool)dr["autoLogin"];
                        user.date = long.Parse((string)dr["date"]);
                    } catch (Exception e) {
                        log.Error("fill user error: " + e);
                    }
                }
            } catch (Exception e) {
                log.Error("error: " + e);
            }
            mCallbacks.onDBGetLoginUserResult(user);
            return user;
        }

        /// <summary>
        /// Queues the read. The list arrives through mCallbacks.onDBGetCallRecordInfoListResult on
        /// the handler thread.
        /// </summary>
        public void getCallRecordInfoList(string userID) {
            mHandler.postAction(() => {
                getCallRecordInfoList_priv(userID);
            });
        }
        /// <summary>
        /// An empty userID selects every user's records; any other value selects only that user's.
        /// A null userID throws on Length inside the try, so the callback receives an empty list.
        /// </summary>
        private List<DBCallRecordInfo> getCallRecordInfoList_priv(string userID) {
            List<DBCallRecordInfo> callRecordInfoList = new List<DBCallRecordInfo>();
            try {
                string selectSql = "select * from " + callHistoryTableName;
                if (userID.Length > 0) {
                    selectSql = selectSql + " where userID='" + escapeSql(userID) + "'";
                }
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbDataAdapter myadapter = new OleDbDataAdapter(selectSql, connection);
                DataSet ds = new DataSet();
                myadapter.Fill(ds, callHistoryTableName);
                connection.Close();
                foreach (DataRow dr in ds.Tables[callHistoryTableName].Rows) {
                    try {
                        DBCallRecordInfo callRecordInfo = new DBCallRecordInfo();
                        callRecordInfo.id = (string)dr["ID"];
                        callRecordInfo.userID = (string)dr["userID"];
                        callRecordInfo.displayName = (string)dr["displayName"];
                        callRecordInfo.dialNumber = (string)dr["dialNumber"];
                        callRecordInfo.portrailUrl = (string)dr["portrailUrl"];
                        callRecordInfo.needPassword = (bool)dr["needPassword"];
                        callRecordInfo.type = (int)dr["type"];
                        // date is stored as text and parsed back to long. A record whose date is
                        // not numeric is logged and skipped.
                        callRecordInfo.date = long.Parse((string)dr["date"]);
                        callRecordInfo.category = (int)dr["category"];
                        callRecordInfoList.Add(callRecordInfo);
                    } catch (Exception e) {
                        log.Error("fill CallRecordInfoList error: " + e);
                    }
                }
            } catch (Exception e) {
                log.Error("error: " + e);
            }
            mCallbacks.onDBGetCallRecordInfoListResult(callRecordInfoList);
            return callRecordInfoList;
        }

        /// <summary>
        /// Queues the call record upsert on the handler and returns without waiting.
        /// </summary>
        public void updateCallRecordInfo(DBCallRecordInfo callInfo) {
            mHandler.postAction(() => {
                updateCallRecordInfo_priv(callInfo);
            });
        }
        /// <summary>
        /// Upserts one call record keyed by its ID. Both branches store date as text: quoted in the
        /// UPDATE, ToString in the INSERT parameter.
        /// </summary>
        private void updateCallRecordInfo_priv(DBCallRecordInfo callInfo) {
            try {
                string tablename = callHistoryTableName;
                string sql = "";
                string id = callInfo.id;
                bool isOld = IsEntryExisting(tablename, "ID", callInfo.id);
                if (isOld) {
                    sql = "update " + tablename + " set [userID]='" + escapeSql(callInfo.userID) + "',[displayName]='" + escapeSql(callInfo.displayName) + "',[dialNumber]='" + escapeSql(callInfo.dialNumber) + "',[portrailUrl]='" + escapeSql(callInfo.portrailUrl) + "',[needPassword]=" + callInfo.needPassword + ",[type]=" + callInfo.type + ",[date]='" + callInfo.date + "',[category]=" + callInfo.category + " where ID='" + escapeSql(id) + "'";
                } else {

                    sql = "insert into " + tablename + " ([ID],[userID], [displayName], [dialNumber], [portrailUrl],[needPassword],[type],[date],[category]) " +
                        "values (@key,@userID,@displayName,@dialNumber,@portrailUrl,@needPassword,@type,@date,@category)";
                }
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);


                command.Parameters.AddWithValue("@key", id);
                command.Parameters.AddWithValue("@userID", callInfo.userID);
                command.Parameters.AddWithValue("@displayName", callInfo.displayName);
                command.Parameters.AddWithValue("@dialNumber", callInfo.dialNumber);
                command.Parameters.AddWithValue("@portrailUrl", callInfo.portrailUrl);
                command.Parameters.AddWithValue("@needPassword", callInfo.needPassword);
                command.Parameters.AddWithValue("@type", callInfo.type);
                // Converted to text because the date column is text. getCallRecordInfoList_priv
                // parses it back with long.Parse.
                command.Parameters.AddWithValue("@date", callInfo.date.ToString());
                command.Parameters.AddWithValue("@category", callInfo.category);
                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0) {
                    log.Error("add/update CallRecordInfo(" + id + ") failure");
                }
                connection.Close();
            } catch (Exception e) {
                log.Error("update CallRecordInfo exception: " + e);
            }
        }

        /// <summary>
        /// Queues the deletion of one call record by its ID.
        /// </summary>
        public void deleteCallRecordInfo(string recordID) {
            mHandler.postAction(() => {
                deleteCallRecordInfo_priv(recordID);
            });
        }
        private void deleteCallRecordInfo_priv(string recordID) {
            try {
                string tablename = callHistoryTableName;
                string sql = "delete from " + tablename + " where ID='" + escapeSql(recordID) + "'";
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);
                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0) {
                    log.Error("delete CallRecordInfo(" + recordID + ") failure");
                }
                connection.Close();
            } catch (Exception e) {
                log.Error("delete CallRecordInfo exception: " + e);
            }
        }

        /// <summary>
        /// Queues the deletion of one user's whole call history. deleteLoginUser_priv also uses
        /// this, so that clear runs as its own action.
        /// </summary>
        public void clearCallRecordInfoByUser(string userID) {
            mHandler.postAction(() => {
                clearCallRecordInfoByUser_priv(userID);
            });
        }
        /// <summary>
        /// Deletes every record with the given userID. A user with no records is logged as a
        /// failure.
        /// </summary>
        private void clearCallRecordInfoByUser_priv(string userID) {
            try {
                string tablename = callHistoryTableName;
                string sql = "delete * from " + tablename + " where userID='" + escapeSql(userID) + "'";
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);
                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0) {
                    log.Error("clear user(" + userID + ") callRecordInfo failure");
                }
                connection.Close();
            } catch (Exception e) {
                log.Error("clear user(" + userID + ") callRecordInfo exception: " + e);
            }
        }

        /// <summary>
        /// waitDone true runs the clear through sendAction; false queues it with postAction and
        /// does not wait.
        /// </summary>
        public void clearAllCallRecordInfo(bool waitDone = false) {
            if (waitDone) {
                mHandler.sendAction(() => {
                    clearAllCallRecordInfo_priv();
                });
            } else {
                mHandler.postAction(() => {
                    clearAllCallRecordInfo_priv();
                });
            }
        }

        /// <summary>
        /// Deletes every call record. Also called directly from clearAllLoginUser_priv and
        /// clearGalvelioRoomConfig_priv, inside their own actions.
        /// </summary>
        private void clearAllCallRecordInfo_priv() {
            try {
                string tablename = callHistoryTableName;
                string sql = "delete * from " + tablename;
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);
                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0) {
                    log.Error("clear user callRecordInfo failure");
                }
                connection.Close();
            } catch (Exception e) {
                log.Error("clear user callRecordInfo exception: " + e);
            }
        }

        /// <summary>
        /// Checks on the caller's thread whether a schedule with this ID exists. Any failure,
        /// including a missing table, yields false.
        /// </summary>
        public bool hasScheduleById(string id) {
            try {
                string tablename = scheduleInfoTableName;

                if (IsEntryExisting(tablename, "ID", id)) {
                    return true;
                }
            } catch (Exception e) {
                log.Warn("hasScheduleById, id: " + id + ", e: " + e);
            }
            return false;
        }

        /// <summary>
        /// Queues the read. Results arrive only through mCallbacks.onDBScheduleInfoListResult.
        /// </summary>
        public void getScheduleInfoList(string yearWeek) {
            mHandler.postAction(() => {
                getScheduleInfoList_priv(yearWeek);
            });
        }

        /// <summary>
        /// Turns a time in milliseconds since the Unix epoch into the key stored in the schedule
        /// table's yearWeek column: the year's digits followed by the week number, with no padding.
        /// Week 1 is whatever part-week the year starts with, and each new week starts on Sunday. A
        /// time in week 7 gives the year followed by 7, and week 17 the year followed by 17, so
        /// keys differ in length. Returns an empty string when the conversion throws.
        /// </summary>
        string GetYearWeek(double time)
        {
            string result = string.Empty;
            try
            {
                // The epoch is shifted to local time first, so the week is counted on the local
                // calendar rather than in UTC.
                DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                DateTime currentTime = startTime.AddMilliseconds(time);

                GregorianCalendar gc = new GregorianCalendar();
                // CalendarWeekRule.FirstDay with Sunday means the days before the first Sunday of
                // a year form week 1, and the first Sunday starts week 2.
                int weekOfYear = gc.GetWeekOfYear(currentTime, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
                result = currentTime.Year.ToString() + weekOfYear.ToString();
            }
            catch (Exception e)
            {
                log.Warn("exception: e: " + e + ",time: " + time);
            }
            return result;
        }

        /// <summary>
        /// An empty yearWeek returns every schedule, unordered. Any other value returns the
        /// schedules with that exact key, ordered by startTime. report2UI false suppresses the
        /// callback, which lets reCreateScheduleTable read the table without notifying anyone.
        /// </summary>
        private List<DBScheduleInfo> getScheduleInfoList_priv(string yearWeek, bool report2UI = true) {
            List<DBScheduleInfo> scheduleInfoList = new List<DBScheduleInfo>();
            try {
                string selectSql = "select * from " + scheduleInfoTableName;
                if (yearWeek.Length > 0) {
                    selectSql = selectSql + " where yearWeek='" + escapeSql(yearWeek) + "' order by startTime";
                }
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbDataAdapter myadapter = new OleDbDataAdapter(selectSql, connection);
                DataSet ds = new DataSet();
                myadapter.Fill(ds, scheduleInfoTableName);
                connection.Close();
                foreach (DataRow dr in ds.Tables[scheduleInfoTableName].Rows) {
                    try {
                        DBScheduleInfo scheduleInfo = new DBScheduleInfo();
                        scheduleInfo.id = (string)dr["ID"];
                        // Times, owner and createTime live in text columns and are parsed back to
                        // long here. A row where one of them is not numeric is logged and skipped.
                        scheduleInfo.startTime = long.Parse((string)dr["startTime"]);
                        scheduleInfo.endTime = long.Parse((string)dr["endTime"]);
                        scheduleInfo.title = (string)dr["title"];
                        scheduleInfo.address = (string)dr["address"];
                        scheduleInfo.details = (string)dr["details"];
                        scheduleInfo.owner = long.Parse((string)dr["owner"]);
                        scheduleInfo.ownerName = (string)dr["ownerName"];
                        scheduleInfo.ownerAvatar = (string)dr["ownerAvatar"];
                        scheduleInfo.autoInvite = (int)dr["autoInvite"];
                        scheduleInfo.conferenceNumber = (string)dr["conferenceNumber"];
                        scheduleInfo.createTime = long.Parse((string)dr["createTime"]);
                        scheduleInfo.week = (int)dr["week"];
                        scheduleInfo.password = (string)dr["password"];
                        scheduleInfo.participants = (string)dr["participants"];
                        scheduleInfo.beginDay = (string)dr["beginDay"];
                        scheduleInfo.endDay = (string)dr["endDay"];
                        scheduleInfo.yearWeek = (string)dr["yearWeek"];
                        scheduleInfo.dayOfWeek = (int)dr["dayOfWeek"];
                        // meetingType, periodDetail and periodIndex are read only when the table
                        // has them, so a table that still lacks them can be read before its
                        // rebuild.
                        if (dr.Table.Columns.Contains("meetingType"))
                        {
                            scheduleInfo.meetingType = (int)dr["meetingType"];
                            scheduleInfo.periodDetail = (string)dr["periodDetail"];
                            scheduleInfo.periodIndex = (int)dr["periodIndex"];
                        }
                        scheduleInfoList.Add(scheduleInfo);
                    } catch (Exception e) {
                        log.Error("fill ScheduleInfo error: " + e);
                    }
                }
            } catch (Exception e) {
                log.Error("error: " + e);
            }
            if (report2UI) {
                mCallbacks.onDBScheduleInfoListResult(scheduleInfoList);
            }
            return scheduleInfoList;
        }

        /// <summary>
        /// Queues the schedule upsert on the handler and returns without waiting.
        /// </summary>
        public void updateScheduleInfo(DBScheduleInfo scheduleInfo) {
            mHandler.postAction(() => {
                updatScheduleInfo_priv(scheduleInfo);
            });
        }
        /// <summary>
        /// Upserts one schedule by ID. The UPDATE writes long fields as quoted text to match their
        /// text columns, and it also sets meetingType, periodDetail and periodIndex. It therefore
        /// works only on a table with those columns, which createUserScheduleTable's rebuild
        /// provides.
        /// </summary>
        private void updatScheduleInfo_priv(DBScheduleInfo scheduleInfo) {
            try {
                string tablename = scheduleInfoTableName;
                string sql = "";
                string id = scheduleInfo.id;
                bool isOld = IsEntryExisting(tablename, "ID", scheduleInfo.id);
                if (isOld) {
                    sql = "update " + tablename + " set [startTime]='" + scheduleInfo.startTime + "',[endTime]='"
                        + scheduleInfo.endTime + "',[title]='" + escapeSql(scheduleInfo.title) + "',[address]='" + escapeSql(scheduleInfo.address) + "',[details]='"
                        + escapeSql(scheduleInfo.details) + "',[owner]='" + scheduleInfo.owner + "',"
                        + "[ownerName]='" + escapeSql(scheduleInfo.ownerName) + "',[ownerAvatar]='"
                        + escapeSql(scheduleInfo.ownerAvatar) + "',[autoInvite]=" + scheduleInfo.autoInvite
                        + ",[conferenceNumber]='" + escapeSql(scheduleInfo.conferenceNumber) + "',[createTime]='" + scheduleInfo.createTime + "',"
                        + "[week]=" + scheduleInfo.week + ",[password]='" + escapeSql(scheduleInfo.password)
                        + "',[participants]='" + escapeSql(scheduleInfo.participants) + "',[beginDay]='" + escapeSql(scheduleInfo.beginDay) + "',[endDay]='"
                        + escapeSql(scheduleInfo.endDay) + "',[yearWeek]='"
                        + escapeSql(scheduleInfo.yearWeek) + "',[dayOfWeek]=" + scheduleInfo.dayOfWeek + ",[meetingType]=" + scheduleInfo.meetingType + ",[periodDetail]='"
                        + escapeSql(scheduleInfo.periodDetail) + "',[periodIndex]=" + scheduleInfo.periodIndex
                        + " where ID='" + escapeSql(id) + "'";
                } else {

                    sql = "insert into " + tablename + " ([ID],[startTime],[endTime],[title],[address],"
                        + "[details],[owner],[ownerName],[ownerAvatar],[autoInvite],"
                        + "[conferenceNumber],[createTime],[week],[password],[participants],[beginDay],[endDay],[yearWeek],[dayOfWeek],[meetingType],[periodDetail],[periodIndex])"
                        + "values (@key"
                        + ",@startTime,@endTime,@title,@address,@details,@owner,@ownerName,@ownerAvatar,@autoInvite,"
                        + "@conferenceNumber,@createTime,@week,@password,@participants,@beginDay,@endDay,@yearWeek,@dayOfWeek,@meetingType,@periodDetail,@periodIndex)";
                }
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);

                // The 22 parameters fill the INSERT's 22 placeholders by position, from ID through
                // periodIndex. The long fields are passed as strings to match their text columns.
                command.Parameters.AddWithValue("@key", id);
                command.Parameters.AddWithValue("@startTime", scheduleInfo.startTime.ToString());
                command.Parameters.AddWithValue("@endTime", scheduleInfo.endTime.ToString());
                command.Parameters.AddWithValue("@title", scheduleInfo.title);
                command.Parameters.AddWithValue("@address", scheduleInfo.address);
                command.Parameters.AddWithValue("@details", scheduleInfo.details);
                command.Parameters.AddWithValue("@owner", scheduleInfo.owner.ToString());
                command.Parameters.AddWithValue("@ownerName", scheduleInfo.ownerName);
                command.Parameters.AddWithValue("@ownerAvatar", scheduleInfo.ownerAvatar);
                command.Parameters.AddWithValue("@autoInvite", scheduleInfo.autoInvite);
                command.Parameters.AddWithValue("@conferenceNumber", scheduleInfo.conferenceNumber);
                command.Parameters.AddWithValue("@createTime", scheduleInfo.createTime.ToString());
                command.Parameters.AddWithValue("@week", scheduleInfo.week);
                command.Parameters.AddWithValue("@password", scheduleInfo.password);
                command.Parameters.AddWithValue("@participants", scheduleInfo.participants);
                command.Parameters.AddWithValue("@beginDay", scheduleInfo.beginDay);
                command.Parameters.AddWithValue("@endDay", scheduleInfo.endDay);
                command.Parameters.AddWithValue("@yearWeek", scheduleInfo.yearWeek);
                command.Parameters.AddWithValue("@dayOfWeek", scheduleInfo.dayOfWeek);
                command.Parameters.AddWithValue("@meetingType", scheduleInfo.meetingType);
                command.Parameters.AddWithValue("@periodDetail", scheduleInfo.periodDetail);
                command.Parameters.AddWithValue("@periodIndex", scheduleInfo.periodIndex);
                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0) {
                    log.Error("add/update ScheduleInfo(" + id + ") failure");
                }
                connection.Close();
            } catch (Exception e) {
                log.Error("update ScheduleInfo exception: " + e);
            }
        }

        /// <summary>
        /// Queues the deletion of one schedule by its ID.
        /// </summary>
        public void deleteScheduleInfo(string id) {
            mHandler.postAction(() => {
                deleteScheduleInfo_priv(id);
            });
        }
        /// <summary>
        /// Deletes the schedule with this ID. An unknown ID is logged as a failure.
        /// </summary>
        private void deleteScheduleInfo_priv(string id) {
            try {
                string tablename = scheduleInfoTableName;
                string sql = "delete from " + tablename + " where ID='" + escapeSql(id) + "'";
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);
                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0) {
                    log.Error("delete ScheduleInfo(" + id + ") failure");
                }
                connection.Close();
            } catch (Exception e) {
                log.Error("delete ScheduleInfo exception: " + e);
            }
        }

        /// <summary>
        /// Lists the file's user tables through the OLE DB schema rowset and compares each name
        /// exactly, case included. Any failure, such as a file that will not open, returns false,
        /// and the calling creator then tries to create the table.
        /// </summary>
        private bool IsTableExisting(string table) {
            OleDbConnection cn = null;
            try {
                using (cn = new OleDbConnection(connectionString)) {
                    cn.Open();
                    // The fourth restriction is TABLE_TYPE, so only ordinary tables are returned;
                    // system tables and views are not.
                    DataTable tableInfo = cn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                    for (int i = 0; i < tableInfo.Rows.Count; i++) {
                        string tableName = tableInfo.Rows[i]["TABLE_NAME"].ToString();
                        if (tableName == table) {
                            cn.Close();
                            return true;
                        }
                    }
                }
            } catch (Exception e) {
                log.Error("IsTableExiting exception:　" + e);
            } finally {
                if (cn != null)
                    cn.Close();
            }
            return false;
        }

        /// <summary>
        /// Returns true when a row with keyName equal to keyValue exists. ExecuteScalar returns the
        /// first column of the first row, or null when nothing matches. keyValue is escaped; table
        /// and keyName are not, and come only from this class. Errors return false, so a failed
        /// check sends an upsert down its INSERT branch.
        /// </summary>
        private bool IsEntryExisting(string table, string keyName, string keyValue) {
            OleDbConnection cn = null;
            try {
                string selectSql = "select * from " + table + " where " + keyName + "='" + escapeSql(keyValue) + "'";
                cn = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(selectSql, cn);
                cn.Open();
                object existing = command.ExecuteScalar();
                if (existing != null) {
                    return true;
                }
            } catch (Exception e) {
                log.Error("error: " + e);
            } finally {
                if (cn != null)
                    cn.Close();
            }
            return false;
        }

        /// <summary>
        /// Creates a one-column table holding the customer configuration as JSON text, the column
        /// doubling as primary key. Unlike the other creators it is not called from init;
        /// updateCustomerConfig calls it the first time the table is missing.
        /// </summary>
        private void createCustomerConfigTable()
        {
            try
            {
                Catalog cat = new Catalog();

                if (!File.Exists(mDBFile))
                {
                    // create access database
                    try
                    {
                        cat.Create(connectionString);
                    }
                    catch (Exception e)
                    {
                        log.Error("create access database failure: " + e);
                    }
                }


                if (!IsTableExisting(customerConfigTableName))
                {
                    Connection cn = new Connection();
                    cn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = cn;

                    ADOX.Table tbl = new ADOX.Table();

                    tbl.Name = customerConfigTableName;

                    ADOX.Column col1 = new ADOX.Column();
                    col1.Name = "customerConfig";
                    col1.Type = DataTypeEnum.adVarWChar;

                    // append to the columns collection
                    tbl.Columns.Append(col1, col1.Type, 0);

                    // set the first column to the primary key
                    tbl.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, col1, null, null);


                    cat.Tables.Append(tbl);

                    cn.Close();
                }
            }
            catch (Exception e)
            {
                log.Error("create CustomerConfig table failure: ex" + e);
            }

        }



        /// <summary>
        /// Serialises info to JSON and stores it as the single row. When the table is missing it is
        /// created and the row inserted. Otherwise every row is overwritten. A table that exists
        /// but has no row takes the UPDATE branch, changes nothing and is logged as a failure.
        /// </summary>
        public void updateCustomerConfig(DBCustomerInfo info)
        {
            try
            {


                // Serialisation happens before the table check, so a JsonUtil failure leaves the
                // database untouched.
                string config = JsonUtil.toJson(info);

                string sql = "";

                if (!IsTableExisting(customerConfigTableName))
                {
                    createCustomerConfigTable();
                    sql = "insert into " + customerConfigTableName + " ([customerConfig]) values ('" + escapeSql(config) + "')";
                }
                else
                {
                    sql = "update " + customerConfigTableName + " set [customerConfig]='" + escapeSql(config) + "'";
                }
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);
                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0)
                {
                    log.Error("update CustomerConfig info failure");
                }
                connection.Close();
            }
            catch (Exception e)
            {
                log.Error("update CustomerConfig info failure: " + e);
            }
        }

        /// <summary>
        /// Returns the stored JSON text as it is, without deserialising it. The result is an empty
        /// string if the table is missing and null if the table has no row.
        /// </summary>
        public string getCustomerConfig()
        {
            string result = string.Empty;
            try
            {
                string selectSql = "select * from " + customerConfigTableName;
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(selectSql, connection);
                connection.Open();
                result = (string)command.ExecuteScalar();
                connection.Close();
            }
            catch (Exception e)
            {
                log.Error("error: " + e);
            }
            return result;
        }

        #region autoReCall
        /// <summary>
        /// Creates the one-row auto-recall table and seeds it with the JSON of a default
        /// DBAutoRecallInfo, so later updates always find a row to overwrite.
        /// </summary>
        private void createAutoRecallTable()
        {
            try
            {
                Catalog cat = new Catalog();

                if (!File.Exists(mDBFile))
                {
                    // create access database
                    try
                    {
                        cat.Create(connectionString);
                    }
                    catch (Exception e)
                    {
                        log.Error("create access database failure: " + e);
                    }
                }


                if (!IsTableExisting(autoReCallTableName))
                {
                    Connection cn = new Connection();
                    cn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = cn;

                    ADOX.Table tbl = new ADOX.Table();

                    tbl.Name = autoReCallTableName;

                    ADOX.Column col1 = new ADOX.Column();
                    col1.Name = "autoRecall";
                    col1.Type = DataTypeEnum.adVarWChar;

                    // append to the columns collection
                    tbl.Columns.Append(col1, col1.Type, 0);

                    // set the first column to the primary key
                    tbl.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, col1, null, null);

                    cat.Tables.Append(tbl);

                    cn.Close();

                    updateAutoRecallInfo(new DBAutoRecallInfo(), true);
                }
            }
            catch (Exception e)
            {
                log.Error("create autoRecall table failure: ex" + e);
            }
        }

        /// <summary>
        /// Serialises info to JSON. isDefault true inserts, which is used only for seeding; the
        /// default false overwrites the stored text in every row. Runs on the caller's thread.
        /// </summary>
        public void updateAutoRecallInfo(DBAutoRecallInfo info, bool isDefault = false)
        {
            try
            {
                string autoRecallStr = JsonUtil.toJson(info);

                string sql = "";
                if (isDefault)
                {
                    sql = "insert into " + autoReCallTableName + " ([autoRecall]) values ('" + escapeSql(autoRecallStr) + "')";
                }
                else
                {
                    sql = "update " + autoReCallTableName + " set [autoRecall]='" + escapeSql(autoRecallStr) + "'";
                }
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);
                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0)
                {
                    log.Error("update autoRecall info failure");
                }
                connection.Close();
            }
            catch (Exception e)
            {
                log.Error("update autoRecall info failure: " + e);
            }
        }

        /// <summary>
        /// Never returns null. A missing row, empty text or JSON that fails to parse all give a new
        /// DBAutoRecallInfo with defaults.
        /// </summary>
        public DBAutoRecallInfo getAutoRecallInfo()
        {
            string result = string.Empty;
            try
            {
                string selectSql = "select * from " + autoReCallTableName;
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(selectSql, connection);
                connection.Open();
                result = (string)command.ExecuteScalar();
                connection.Close();
            }
            catch (Exception e)
            {
                log.Error("error: " + e);
            }

            // The null check covers both an empty table (ExecuteScalar returned null) and a failed
            // query that left the empty string.
            if (null != result && result.Length > 0)
            {
                try
                {
                    return (DBAutoRecallInfo)JsonUtil.toObject(result, typeof(DBAutoRecallInfo));
                }
                catch (Exception e)
                {
                    log.Error("error: " + e);
                }
            }
            return new DBAutoRecallInfo();
        }
        #endregion

        /// <summary>
        /// Creates the one-row server route table and seeds it with the JSON of a default
        /// DBServerRouteConfig.
        /// </summary>
        private void createServerRouteTable() {
            try {
                Catalog cat = new Catalog();

                if (!File.Exists(mDBFile)) {
                    // create access database
                    try {
                        cat.Create(connectionString);
                    } catch (Exception e) {
                        log.Error("create access database failure: " + e);
                    }
                }


                if (!IsTableExisting(serverRouteTableName)) {
                    Connection cn = new Connection();
                    cn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = cn;

                    ADOX.Table tbl = new ADOX.Table();

                    tbl.Name = serverRouteTableName;

                    ADOX.Column col1 = new ADOX.Column();
                    col1.Name = "serverRoute";
                    col1.Type = DataTypeEnum.adVarWChar;

                    // append to the columns collection
                    tbl.Columns.Append(col1, col1.Type, 0);

                    // set the first column to the primary key
                    tbl.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, col1, null, null);

                    cat.Tables.Append(tbl);

                    cn.Close();

                    updateServerRouteInfo(new DBServerRouteConfig(), true);
                }
            }
            catch (Exception e)
            {
                log.Error("create serverRoute table failure: ex" + e);
            }
        }

        /// <summary>
        /// Serialises the route config to JSON and stores it. isDefault true inserts for seeding;
        /// the default false overwrites every row's text.
        /// </summary>
        public void updateServerRouteInfo(DBServerRouteConfig info, bool isDefault = false) {
            try {
                string config = JsonUtil.toJson(info);

                string sql = "";
                if (isDefault) {
                    sql = "insert into " + serverRouteTableName + " ([serverRoute]) values ('" + escapeSql(config) + "')";
                } else {
                    sql = "update " + serverRouteTableName + " set [serverRoute]='" + escapeSql(config) + "'";
                }
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(sql, connection);
                connection.Open();
                int rowsAffected = command.ExecuteNonQuery();
                if (rowsAffected <= 0) {
                    log.Error("update serverRoute info failure");
                }
                connection.Close();
            } catch (Exception e) {
                log.Error("update serverRoute info failure: " + e);
            }
        }

        /// <summary>
        /// Never returns null. A missing row, empty text or unparsable JSON gives a new
        /// DBServerRouteConfig with defaults.
        /// </summary>
        public DBServerRouteConfig getServerRouteInfo() {
            string result = string.Empty;
            try {
                string selectSql = "select * from " + serverRouteTableName;
                OleDbConnection connection = new OleDbConnection(connectionString);
                OleDbCommand command = new OleDbCommand(selectSql, connection);
                connection.Open();
                result = (string)command.ExecuteScalar();
                connection.Close();
            } catch (Exception e) {
                log.Error("error: " + e);
            }

            if (null != result && result.Length > 0) {
                try {
                    return (DBServerRouteConfig)JsonUtil.toObject(result, typeof(DBServerRouteConfig));
                } catch (Exception e) {
                    log.Error("error: " + e);
                }
            }
            return new DBServerRouteConfig();
        }

        /// <summary>
        /// Table names used in every statement and in the existence checks. Renaming one makes init
        /// create a new, empty table under the new name, while the old table and its rows stay in
        /// the file untouched.
        /// </summary>
        private static string versionTableName = "version";
        private static string galvelioRoomConfigTableName = "galvelioRoomConfig";
        private static string customerConfigTableName = "customerConfig";
        private static string cameraPresetTableName = "cameraPreset";
        private static string cameraSettingTableName = "cameraSetting";
        private static string cameraAutoSwitchTableName = "cameraAutoSwitch";

        /// <summary>
        /// The table names are concatenated into SQL without escaping or brackets, so they must
        /// stay plain identifiers.
        /// </summary>
        private static string serverAddressTableName = "serverAddress12";
        private static string utilityTableName = "utility";
        private static string usersTableName = "users";
        private static string callHistoryTableName = "callHistory";
        private static string scheduleInfoTableName = "scheduleInfoV1";
        private static string appSettingsTableName = "appSettingsV2";
        private static string contactsVersionTableName = "enterpriseVersionV1";
        private static string contactsDataTableName = "enterpriseDataV1";
        private static string contactsGroupDataTableName = "enterpriseGroupDataV1";

        private static string proxyTableName = "proxyTableV0";

        private static string autoReCallTableName = "autoRecall";//V4 autoRe-call

        private static string serverRouteTableName = "serverRoute";
        /// <summary>
        /// Name given to the handler's worker thread, on which init and every queued *_priv method
        /// run.
        /// </summary>
        private static readonly string THREAD_NAME = "DbMgrThread";

        /// <summary>
        /// One logger shared by all instances, named after the class.
        /// </summary>
        static log4net.ILog log = log4net.LogManager.GetLogger(typeof(DatabaseMgr).Name);
    }
}
