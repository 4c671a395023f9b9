/*
 * Runs SQL against one SQL Server database through static methods that share a per-thread
 * connection. Every public query method first calls CheckConnection, which closes any earlier
 * connection and opens a new one from the static server, database and login settings. The method
 * then runs its command and closes the connection in a finally block. The two Query overloads look
 * up the SQL text, command type and action flag by ID in the ssQueries table and run that stored
 * text, while QueryText and NonQueryText run caller-supplied text directly. Parameter values
 * describe command parameters and, in the parameterized overload, carry output values back to the
 * caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace DaldeVan
{
    #region Parameter
    /// <summary>
    /// Describes one command parameter. The two-argument constructor defaults to NVarChar and
    /// Input, and the other constructors override only the type or direction they receive.
    /// </summary>
    public struct Parameter
    {
        public string mName;
        /// <summary>
        /// Set as the input value before execution. The parameterized Query overwrites it with the
        /// parameter's value afterwards, so output and return values come back here.
        /// </summary>
        public Object mValue;
        public SqlDbType mSqlDbType;
        public ParameterDirection mParameterDirection;

        #region Parameter Constructor
        public Parameter(string pName, Object pValue)
        {
            mName = pName;
            mValue = pValue;
            mSqlDbType = SqlDbType.NVarChar;
            mParameterDirection = ParameterDirection.Input;
        }

        public Parameter(string pName, Object pValue, SqlDbType pSqlDbType)
        {
            mName = pName;
            mValue = pValue;
            mSqlDbType = pSqlDbType;
            mParameterDirection = ParameterDirection.Input;
        }

        public Parameter(string pName, Object pValue, ParameterDirection pParameterDirection)
        {
            mName = pName;
            mValue = pValue;
            mSqlDbType = SqlDbType.NVarChar;
            mParameterDirection = pParameterDirection;
        }

        public Parameter(string pName, Object pValue, SqlDbType pSqlDbType, ParameterDirection pParameterDirection)
        {
            mName = pName;
            mValue = pValue;
            mSqlDbType = pSqlDbType;
            mParameterDirection = pParameterDirection;
        }
        #endregion
    }
    #endregion

    /// <summary>
    /// Holds only static state and methods, so an instance carries no state of its own.
    /// </summary>
    public class Database
	{
        private static string mServer = "192.168.1.188";
        private static string mDatabase = "InfinitySystem";
        private static string mLoginID = "sa";
        private static string mLoginPassword = "<DB_PASSWORD>";
        /// <summary>
        /// ThreadStatic gives each thread its own connection, so work on different threads neither
        /// shares nor closes another thread's connection. Calls on one thread must not overlap,
        /// since each one opens and closes this single field.
        /// </summary>
        [ThreadStatic]
        private static SqlConnection connection = null;

        #region Public Properties
        /// <summary>
        /// Changes to these settings take effect at the next CheckConnection, which builds the
        /// connection string from them each time.
        /// </summary>
        public static string LoginID
        {
            set { mLoginID = value; }
            get { return mLoginID; }
        }

        public static string LoginPassword
        {
            set { mLoginPassword = value; }
            get { return mLoginPassword; }
        }

        public static string Server
        {
            set { mServer = value; }
            get { return mServer; }
        }

        public static string DatabaseName
        {
            set { mDatabase = value; }
            get { return mDatabase; }
        }
        #endregion


        public Database()
        {
        }

        #region Check Connection
		/// <summary>
		/// Closes any earlier connection on this thread, then builds a fresh SqlConnection from the
		/// current settings and opens it. If the state is not Open afterwards, it clears the field
		/// and throws. The query methods rely on this leaving connection open.
		/// </summary>
		public static void CheckConnection()
        {
            try
            {
                DisConnect();
                connection = new SqlConnection("Server = " + mServer + "; uid = " + LoginID + "; pwd = " + mLoginPassword + "; database = " + mDatabase + ";User Id = " + mLoginID + "; Password = " + mLoginPassword);
                connection.Open();
                if (connection.State != System.Data.ConnectionState.Open)
                {
                    connection = null;
                    throw new System.Exception("Бааз руу холбогдох боломжгүй байна.");
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region Disconnect
        /// <summary>
        /// Closes the connection but keeps the object in the field; the next CheckConnection
        /// replaces it with a new one.
        /// </summary>
        private static void DisConnect()
        {
            try
            {
                if (connection != null)
                    connection.Close();
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region Connect
        private void Connect()
        {
            try
            {
                if (connection == null)
                    throw new System.Exception("Бааз олдохгүй байна.");

                connection.Open();
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region Query w Parameter
        /// <summary>
        /// Fetches the row for pQueryID from ssQueries, runs its Query text with the given
        /// parameters, and copies each parameter's value back into the array. IsActionQuery 'N'
        /// fills and returns result sets, 'Y' runs the command without results and returns an empty
        /// DataSet, and any other value runs nothing.
        /// </summary>
        public static DataSet Query(string pQueryID, ref Parameter[] parameter)
        {
            DataSet rys = null;
            DataTable dtQueries = null;
            SqlCommand cmd = null;
            SqlDataAdapter da = null;
            string IsActionQuery = "";
            string QueryType = "";
            string query = "";

            try
            {
                dtQueries = new DataTable();
                rys = new DataSet();
                Database.CheckConnection();

                cmd = new SqlCommand("SELECT * FROM ssQueries WHERE ID = @ID", connection);
                cmd.Parameters.AddWithValue("@ID", pQueryID.Trim());
                da = new SqlDataAdapter(cmd);
                da.Fill(dtQueries);

                // If no ssQueries row matches the ID, Rows[0] throws and finally still closes the
                // connection. The flags are trimmed, so ' Y ' counts as 'Y'.
                IsActionQuery = dtQueries.Rows[0]["IsActionQuery"].ToString().Trim();
                QueryType = dtQueries.Rows[0]["QueryType"].ToString().Trim();
                query = dtQueries.Rows[0]["Query"].ToString();
                cmd = null;
                da = null;

                cmd = new SqlCommand(query, connection);

                foreach (Parameter param in parameter)
                {
                    SqlParameter pm = new SqlParameter();
                    pm.ParameterName = param.mName;
                    pm.Value = param.mValue;
                    pm.Direction = param.mParameterDirection;
                    pm.SqlDbType = param.mSqlDbType;
                    cmd.Parameters.Add(pm);
                }

                // 'P' means the stored text is a procedure name; any other value runs it as plain
                // SQL.
                cmd.CommandType = (QueryType == "P") ? CommandType.StoredProcedure : CommandType.Text;

                if (IsActionQuery == "N")
                {
                    da = new SqlDataAdapter(cmd);
                    da.Fill(rys);
                }
                if (IsActionQuery == "Y")
                    cmd.ExecuteNonQuery();

                // cmd.Parameters holds exactly the array's entries in the same order, so index i
                // maps each SqlParameter back to its source element. Because the array holds
                // structs, writing through parameter[i] changes the caller's element. For example,
                // an Output @Total that the procedure sets to 42 leaves parameter[i].mValue equal
                // to 42.
                int i = 0;
                foreach (SqlParameter pm in cmd.Parameters)
                {
                    parameter[i].mValue = pm.Value;
                    i++;
                }

                return rys;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The return value was already evaluated, so clearing the locals here does not
                // change what the caller receives. DisConnect closes the connection on success and
                // on failure.
                rys = null;
                da = null;
                cmd = null;

                Database.DisConnect();
            }
        }
        #endregion
        #region Query
        /// <summary>
        /// Same lookup and dispatch as the parameterized overload, but it adds no parameters and
        /// copies no values back.
        /// </summary>
        public static DataSet Query(string pQueryID)
        {
            DataSet rys = null;
            DataTable dtQueries = null;
            SqlCommand cmd = null;
            SqlDataAdapter da = null;
            string IsActionQuery = "";
            string QueryType = "";
            string query = "";

            try
            {
                Database.CheckConnection();
                dtQueries = new DataTable();
                rys = new DataSet();

                cmd = new SqlCommand("SELECT * FROM ssQueries WHERE ID = @ID", connection);
                cmd.Parameters.AddWithValue("@ID", pQueryID.Trim());
                da = new SqlDataAdapter(cmd);
                da.Fill(dtQueries);

                IsActionQuery = dtQueries.Rows[0]["IsActionQuery"].ToString().Trim();
                QueryType = dtQueries.Rows[0]["QueryType"].ToString().Trim();
                query = dtQueries.Rows[0]["Query"].ToString();
                cmd = null;
                da = null;

                cmd = new SqlCommand(query, connection);
                cmd.CommandType = (QueryType == "P") ? CommandType.StoredProcedure : CommandType.Text;

                if (IsActionQuery == "N")
                {
                    da = new SqlDataAdapter(cmd);
                    da.Fill(rys);
                }
                if (IsActionQuery == "Y")
                    cmd.ExecuteNonQuery();

                return rys;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                rys = null;
                da = null;
                cmd = null;

                Database.DisConnect();
            }
        }
        #endregion
        #region QueryText
        /// <summary>
        /// Runs caller-supplied SQL text and returns every result set it produces, each as a table
        /// in the DataSet.
        /// </summary>
        public static DataSet QueryText(string pQueryText)
        {
            DataSet rys = null;
            SqlCommand cmd = null;
            SqlDataAdapter da = null;

            try
            {
                Database.CheckConnection();

                rys = new DataSet();
                cmd = new SqlCommand(pQueryText, connection);
                da = new SqlDataAdapter(cmd);
                da.Fill(rys);


                return rys;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                rys = null;
                da = null;
                cmd = null;

                Database.DisConnect();
            }
        }
        #endregion
        #region NonQueryText
        /// <summary>
        /// Runs caller-supplied SQL text for its side effects only and discards any rows.
        /// </summary>
        public static void NonQueryText(string pQueryText)
        {
            SqlCommand cmd = null;

            try
            {
                Database.CheckConnection();

                cmd = new SqlCommand(pQueryText, connection);
                cmd.CommandType = CommandType.Text;
                cmd.ExecuteNonQuery();

                return;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                cmd = null;

                Database.DisConnect();
            }
        }
        #endregion
    }
}
