/*
 * Stores local state in a single SQLite file: mail submission requests with their errors,
 * properties and attachments, account associations, per-account templates, decrypted mail bodies
 * and personal configurations. The constructor opens one connection, and every method shares it
 * until Destroy closes it. Each method builds its own command, binds values through createParam,
 * and maps rows by column name or ordinal into domain objects. Tokens pass through TokenProtection
 * when written and read. StartTransaction, Commit and Rollback keep at most one transaction open
 * on that shared connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using TaldaDor.SecureOutlook.Domain;
using Newtonsoft.Json;

namespace TaldaDor.SecureOutlook
{
	/// <summary>
	/// Works only while the connection opened in the constructor is alive. Every public method
	/// dereferences _connection, so calls made after Destroy throw NullReferenceException. Every
	/// catch block rethrows, so failures reach the caller and no method swallows an error.
	/// </summary>
	public class SqlLiteDataAccess : IDataAccess
	{
		
		/// <summary>
		/// The single open connection used by every command. It is set once in the constructor and
		/// becomes null in Destroy.
		/// </summary>
		private SQLiteConnection _connection;
		/// <summary>
		/// The current transaction, or null when none is open. StartTransaction sets it, and Commit
		/// or Rollback clear it, so it doubles as the "transaction in progress" flag.
		/// </summary>
		private SQLiteTransaction _transaction;
		/// <summary>
		/// The path the connection was opened on, as given to the constructor.
		/// </summary>
		private String _filePath;
		
		/// <summary>
		/// Requires an existing file and never creates a database or schema. A missing path throws
		/// ArgumentException before any field is set. The path is quoted inside the connection
		/// string, so spaces in it do not split the DataSource value.
		/// </summary>
		public SqlLiteDataAccess(String path){
			if(File.Exists(path)){
				String cs = String.Format("DataSource=\"{0}\";", path);
				this._filePath = path;
				this._transaction = null;
				this._connection = new SQLiteConnection(cs);
				this._connection.Open();
			}else throw new ArgumentException("DataBase file empty or not exists");
		}

		#region MetaData Methods

		/// <summary>
		/// Loads every MetaData row as a Name/Value pair, in the order SQLite returns them. Both
		/// columns are cast directly to String, so a NULL in either throws InvalidCastException.
		/// The finally block closes the reader even when mapping fails part way.
		/// </summary>
		public List<MetaData> GetMetaDatas(){
			List<MetaData> metaDatas = new List<MetaData>();
			SQLiteDataReader reader = null;
			try{
				String cmdText = "SELECT * FROM MetaData";
				using(SQLiteCommand cmd = _connection.CreateCommand()) {

					cmd.CommandText = cmdText;
					reader = cmd.ExecuteReader();
					while(reader.Read()){
						MetaData metaData = new MetaData{
							Name = (String) reader["Name"],
							Value = (String) reader["Value"]
						};
						metaDatas.Add(metaData);
					}
				}
			}catch(Exception e){
				throw e;	
			}finally{
				if(reader != null)
					reader.Close();
			}
			return metaDatas;
		}
		
		#endregion
		
		/// <summary>
		/// Reads the whole MetaData table and picks the first STORAGE_VERSION entry. If that entry
		/// is missing, FirstOrDefault yields null and .Value throws NullReferenceException. A
		/// non-numeric value makes int.Parse throw FormatException. For example, a stored "3"
		/// returns 3.
		/// </summary>
		public int GetStorageVersion(){
			List<MetaData> metaDatas = this.GetMetaDatas();
			return int.Parse(metaDatas.Where(x => x.Name == "STORAGE_VERSION").FirstOrDefault().Value);
		}
		
		#region Submission Mail Request Methods

		/// <summary>
		/// Inserts one request row and returns its rowid. Booleans are stored as 1 or 0, and the
		/// date as the text from Utils.ToIsoDateTime. A null parentMessageId is stored as 0, so
		/// readers see 0 rather than null for "no parent". The auth token is passed through
		/// TokenProtection.Protect before storage.
		/// </summary>
		public long AddSubmissionMailRequest(String mailId, String dalvovioAccount,
		                                     String emailAccount, String authToken, bool encryption,
		                                     String status, bool hasAttachments, DateTime creationDate, long? parentMessageId = null){
			long id;
			try{
				String cmdText = "INSERT INTO SubmissionMailRequest(MailId,DalvovioAccount, EmailAccount, AuthToken, Status, Encryption, CreationDate, HasAttachments, ParentMessageId) "+
					"VALUES(@MailId,@DalvovioAccount,@EmailAccount,@AuthToken,@Status,@Encryption, @CreationDate,@HasAttachments,@ParentMessageId)";
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					cmd.CommandText = cmdText;
					cmd.Parameters.Add(createParam(cmd, "MailId",DbType.String, mailId));			
					cmd.Parameters.Add(createParam(cmd, "DalvovioAccount",DbType.String, dalvovioAccount));			
					cmd.Parameters.Add(createParam(cmd, "EmailAccount",DbType.String, emailAccount));
					cmd.Parameters.Add(createParam(cmd, "AuthToken",DbType.String, TokenProtection.Protect(authToken)));
					cmd.Parameters.Add(createParam(cmd, "Status",DbType.String, status));
					cmd.Parameters.Add(createParam(cmd,"Encryption",DbType.Int32, encryption?1:0));
					cmd.Parameters.Add(createParam(cmd,"CreationDate",DbType.String, Utils.ToIsoDateTime(creationDate)));
					cmd.Parameters.Add(createParam(cmd,"HasAttachments",DbType.Int32, hasAttachments?1:0));
					// The null-to-0 mapping means a real parent id of 0 and no parent at all read
					// back the same.
					cmd.Parameters.Add(createParam(cmd,"ParentMessageId",DbType.Int64, parentMessageId.HasValue?parentMessageId.Value:0));
					cmd.ExecuteNonQuery();
					
					// This runs on the same connection straight after the INSERT, so
					// last_insert_rowid() returns the Id SQLite just assigned. The parameters left
					// on the command are not referenced by this SELECT. SQLite returns the id as a
					// 64-bit integer, which is why it is unboxed as long.
					cmd.CommandText = "SELECT last_insert_rowId()";
					id = (long) cmd.ExecuteScalar();
					
				}
			}catch(Exception e){
				throw e;	
			}
			return id;
		}
		
		/// <summary>
		/// Overwrites Status and MailId of the row with this Id. No other columns change, and an
		/// unknown Id updates nothing without error.
		/// </summary>
		public void UpdateSubmissionMailRequest(long requestId, String status, String mailId){
			try{
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					cmd.CommandText = "UPDATE SubmissionMailRequest SET Status=@Status, MailId=@MailId WHERE Id=@RequestId";
					cmd.Parameters.Add(createParam(cmd, "RequestId",DbType.Int64, requestId));
					cmd.Parameters.Add(createParam(cmd, "Status",DbType.String, status));
					cmd.Parameters.Add(createParam(cmd, "MailId",DbType.String, mailId));
					cmd.ExecuteNonQuery();
				}
			}catch(Exception e){
				throw e;	
			}
		}

		public SubmissionMailRequest GetSubmissionMailRequest(long requestId) {
			SubmissionMailRequest submissionMailRequest = null;
			SQLiteDataReader reader = null;

			try{
				using(SQLiteCommand cmd = _connection.CreateCommand()) {

					cmd.CommandText = "SELECT * FROM SubmissionMailRequest WHERE Id=@requestId";
					cmd.Parameters.Add(createParam(cmd, "RequestId",DbType.Int64, requestId));

					reader = cmd.ExecuteReader();
					if(reader.Read()){
						submissionMailRequest = new SubmissionMailRequest{
							Id = (long)reader["Id"],
							MailId = (String)reader["MailId"],
							EmailAccount = (String)reader["EmailAccount"],
							DalvovioAccount = (String)reader["DalvovioAccount"],
							AuthToken =  TokenProtection.Unprotect((String)reader["AuthToken"]),
							Encryption = (Int64)reader["Encryption"]==1,
							Status = (String)reader["Status"],
							HasAttachments = (Int32)reader["HasAttachments"]==1,
							CreationDate = Utils.FromIsoDateTime((String)reader["CreationDate"]),
							ParentMessageId = (Int64)reader["ParentMessageId"]
						};
					}
				}
			}catch(Exception e){
				throw e;	
			}finally{
				if(reader != null)
					reader.Close();
			}
			return submissionMailRequest;
		}

		/// <summary>
		/// This returns the row with the largest CreationDate for this MailId, since the order is
		/// descending. The ordering compares the stored text, not parsed dates. It returns null when
		/// there is no match.
		/// </summary>
		public SubmissionMailRequest GetLastSubmissionMailByMailEntryId(String mailId) {
			SubmissionMailRequest submissionMailRequest = null;
			SQLiteDataReader reader = null;
			
			try{
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					
					// Among rows sharing this MailId, LIMIT 1 after the descending sort keeps only
					// one. Ties on CreationDate leave the choice to SQLite.
					cmd.CommandText = "SELECT * FROM SubmissionMailRequest WHERE MailId=@Mailid ORDER BY CreationDate DESC LIMIT 1";
					cmd.Parameters.Add(createParam(cmd, "MailId",DbType.String, mailId));
					
					reader = cmd.ExecuteReader();
					if(reader.Read()){
						// The mapping matches GetSubmissionMailRequest, including 0 for a stored
						// "no parent" ParentMessageId.
						submissionMailRequest = new SubmissionMailRequest{
							Id = (long)reader["Id"],
							MailId = (String)reader["MailId"],
							EmailAccount = (String)reader["EmailAccount"],
							DalvovioAccount = (String)reader["DalvovioAccount"],
							AuthToken =  TokenProtection.Unprotect((String)reader["AuthToken"]),
							Encryption = (Int64)reader["Encryption"]==1,
							Status = (String)reader["Status"],
							CreationDate = Utils.FromIsoDateTime((String)reader["CreationDate"]),
							HasAttachments = (Int32)reader["HasAttachments"]==1,
							ParentMessageId = (Int64)reader["ParentMessageId"]
						};
					}
				}
			}catch(Exception e){
				throw e;	
			}finally{
				if(reader != null)
					reader.Close();
			}
			return submissionMailRequest;
		}
		
		/// <summary>
		/// Selects full rows only to learn whether the first Read succeeds. The result is true when
		/// at least one row has this Id.
		/// </summary>
		public bool SubmissionMailRequestExists(long requestId) {
			bool exists = false;
			SQLiteDataReader reader = null;
			
			try{
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					
					cmd.CommandText = "SELECT * FROM SubmissionMailRequest WHERE Id=@RequestId";
					cmd.Parameters.Add(createParam(cmd, "RequestId",DbType.Int64, requestId));
					
					reader = cmd.ExecuteReader();
					exists = reader.Read();
				}
			}catch(Exception e){
				throw e;	
			}finally{
				if(reader != null)
					reader.Close();
			}
			return exists;
		}

		/// <summary>
		/// Deletes only the SubmissionMailRequest row. Rows in Error, Property and Attachment that
		/// carry this RequestId are removed by the matching Clear methods. An unknown Id is a
		/// no-op.
		/// </summary>
		public void DeleteSubmissionMailRequest(long requestId) {
			try{
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					
					cmd.CommandText = "DELETE FROM SubmissionMailRequest WHERE Id=@RequestId";
					cmd.Parameters.Add(createParam(cmd, "RequestId",DbType.Int64, requestId));
					cmd.ExecuteNonQuery();
				}
			}catch(Exception e){
				throw e;	
			}	
		}
		
		/// <summary>
		/// Returns every request with the given status, ENQUEUED by default. They are sorted
		/// ascending by the stored CreationDate text, so the oldest is first when the ISO strings
		/// compare like dates. Each row is mapped like GetSubmissionMailRequest, with the token
		/// unprotected.
		/// </summary>
		public List<SubmissionMailRequest> GetSubmissionMailRequests(String status = SubmissionMailRequestStatus.ENQUEUED){
			List<SubmissionMailRequest> resp = new List<SubmissionMailRequest>();
			SQLiteDataReader reader = null;
			try{
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					
					cmd.CommandText = "SELECT * FROM SubmissionMailRequest WHERE Status=@Status ORDER BY CreationDate";
					cmd.Parameters.Add(createParam(cmd, "Status",DbType.String, status));
					reader = cmd.ExecuteReader();
					while(reader.Read()){
						SubmissionMailRequest submissionMailRequest = new SubmissionMailRequest{
							Id = (long)reader["Id"],
							MailId = (String)reader["MailId"],
							EmailAccount = (String)reader["EmailAccount"],
							DalvovioAccount = (String)reader["DalvovioAccount"],
							AuthToken =  TokenProtection.Unprotect((String)reader["AuthToken"]),
							Encryption = (Int64)reader["Encryption"]==1,
							Status = (String)reader["Status"],
							CreationDate = Utils.FromIsoDateTime((String)reader["CreationDate"]),
							HasAttachments = (Int32)reader["HasAttachments"]==1,
							ParentMessageId = (Int64)reader["ParentMessageId"]
						};
						resp.Add(submissionMailRequest);
					}
				}
			}catch(Exception e){
				throw e;	
			}finally{
				if(reader != null)
					reader.Close();
			}
			return resp;
		}
		
		/// <summary>
		/// Counts requests in one status. The ORDER BY clause has no effect on the single COUNT
		/// row.
		/// </summary>
		public int GetSubmissionMailRequestsCount(String status){
			int resp = 0;
			try{
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					
					cmd.CommandText = "SELECT COUNT(*) FROM SubmissionMailRequest WHERE Status=@Status ORDER BY CreationDate";
					cmd.Parameters.Add(createParam(cmd, "Status",DbType.String, status));
					
					// COUNT(*) comes back boxed as a long, so it is unboxed to long first and then
					// narrowed to int. A direct (int) cast of the boxed value would throw.
					resp = (int)(long)cmd.ExecuteScalar();
				}
			}catch(Exception e){
				throw e;	
			}
			return resp;
		}
		
		/// <summary>
		/// Counts one account's requests whose status is exactly "ENQUEUED" or "DEQUEUD" as written
		/// in the SQL. Rows with any other status text are not counted. The values are in double
		/// quotes, which SQLite treats as string literals when no column has that name.
		/// </summary>
		public int GetActiveSubmissionMailRequestsCount(string dalvovioAccount){
			int resp = 0;
			try{
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					
					cmd.CommandText = "SELECT COUNT(*) FROM SubmissionMailRequest WHERE (Status=\"ENQUEUED\" OR Status=\"DEQUEUD\") AND DalvovioAccount=@DalvovioAccount";
					cmd.Parameters.Add(createParam(cmd, "DalvovioAccount",DbType.String, dalvovioAccount));
					
					resp = (int)(long)cmd.ExecuteScalar();
				}
			}catch(Exception e){
				throw e;	
			}
			return resp;
		}
		#endregion

		#region Submission Mail Request properties
		
		/// <summary>
		/// Appends one Error row per entry, each with its own command, and never removes existing
		/// rows. To replace a request's errors, call ClearSubmissionMailRequestErrors first. An
		/// empty list inserts nothing. A failure part way leaves earlier rows inserted unless a
		/// transaction is open and rolled back.
		/// </summary>
		public void SetSubmissionMailRequestErrors(long requestId, List<MessageError> errors){
			try{
				foreach(MessageError error in errors){
					using(SQLiteCommand cmd = _connection.CreateCommand()) {
						
						cmd.CommandText = "INSERT INTO Error(RequestId, Code, Message) VALUES(@RequestId,@Code,@Message)";
						cmd.Parameters.Add(createParam(cmd, "RequestId",DbType.UInt64, requestId));	
						cmd.Parameters.Add(createParam(cmd, "Code",DbType.String, error.Code));		
						cmd.Parameters.Add(createParam(cmd, "Message",DbType.String, error.Message));		
						
						cmd.ExecuteNonQuery();
					}
					
				}
			}catch(Exception e){
				throw e;	
			}	
		}
		
		/// <summary>
		/// Removes every Error row linked to this request. The placeholder case differs from the
		/// parameter name, as in GetSubmissionMailRequest.
		/// </summary>
		public void ClearSubmissionMailRequestErrors(long requestId){
			try{
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					cmd.CommandText = "DELETE FROM Error WHERE RequestId=@requestId";
					cmd.Parameters.Add(createParam(cmd, "RequestId",DbType.UInt64, requestId));	
					cmd.ExecuteNonQuery();
				}
				
			}catch(Exception e){
				throw e;	
			}	
		}
		
		/// <summary>
		/// Reads Code and Message by ordinal 2 and 3 of SELECT *, so the Error table's column order
		/// must put them third and fourth. GetString throws on a NULL in either column. The result
		/// is an empty list when the request has no errors.
		/// </summary>
		public List<MessageError> GetSubmissionMailRequestErrors(long requestId){
			List<MessageError> errors = new List<MessageError>();
			try{
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					cmd.CommandText = "SELECT * FROM Error WHERE RequestId=@RequestId";
					cmd.Parameters.Add(createParam(cmd, "RequestId",DbType.UInt64, requestId));	
					
					using SQLiteDataReader reader = cmd.ExecuteReader();
					while(reader.Read()){
						MessageError error = new MessageError();
						error.Code = reader.GetString(2);
						error.Message = reader.GetString(3);
						errors.Add(error);
					}
				}
				
			}catch(Exception e){
				throw e;	
			}	
			
			return errors;
		}
		
		/// <summary>
		/// Appends one Property row per Name/Value pair with no duplicate check. Setting the same
		/// name twice stores two rows, and both come back from GetSubmissionMailRequestProperties.
		/// Call ClearSubmissionMailRequestProperties first to replace the set.
		/// </summary>
		public void SetSubmissionMailRequestProperties(long requestId, List<SubmissionMailRequestProperty> properties){
			try{
				foreach(SubmissionMailRequestProperty property in properties){
					using(SQLiteCommand cmd = _connection.CreateCommand()) {
						
						cmd.CommandText = "INSERT INTO Property(RequestId, Name,Value) VALUES(@RequestId,@Name,@Value)";
						cmd.Parameters.Add(createParam(cmd, "RequestId",DbType.UInt64, requestId));	
						cmd.Parameters.Add(createParam(cmd, "Name",DbType.String, property.Name));		
						cmd.Parameters.Add(createParam(cmd, "Value",DbType.String, property.Value));		
						
						cmd.ExecuteNonQuery();
					}
					
				}
			}catch(Exception e){
				throw e;	
			}	
		}
		
		/// <summary>
		/// Reads Name and Value by ordinal 2 and 3, relying on the Property table's column order. A
		/// NULL value makes GetString throw.
		/// </summary>
		public List<SubmissionMailRequestProperty> GetSubmissionMailRequestProperties(long requestId){
			List<SubmissionMailRequestProperty> properties = new List<SubmissionMailRequestProperty>();
			try{
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					cmd.CommandText = "SELECT * FROM Property WHERE RequestId=@RequestId";
					cmd.Parameters.Add(createParam(cmd, "RequestId",DbType.UInt64, requestId));	
					
					using SQLiteDataReader reader = cmd.ExecuteReader();
					while(reader.Read()){
						SubmissionMailRequestProperty property = new SubmissionMailRequestProperty();
						property.Name = reader.GetString(2);
						property.Value = reader.GetString(3);
						properties.Add(property);
					}
				}
				
			}catch(Exception e){
				throw e;	
			}	
			
			return properties;
		}
		
		/// <summary>
		/// Deletes all properties of one request. A request with none is a no-op.
		/// </summary>
		public void ClearSubmissionMailRequestProperties(long requestId){
			try{
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					cmd.CommandText = "DELETE FROM Property WHERE RequestId=@RequestId";
					cmd.Parameters.Add(createParam(cmd, "RequestId",DbType.UInt64, requestId));	
					cmd.ExecuteNonQuery();
				}
				
			}catch(Exception e){
				throw e;	
			}	
		}

		/// <summary>
		/// Appends one Attachment row per entry, storing Description and ResourceId as text.
		/// Existing rows stay, so callers replace a set by clearing first.
		/// </summary>
		public void SetSubmissionMailRequestAttachments(long requestId, List<SubmissionMailRequestAttachment> attachments){
			try{
				foreach(SubmissionMailRequestAttachment attachment in attachments){
					SQLiteCommand cmd = _connection.CreateCommand();
					cmd.CommandText = "INSERT INTO Attachment(RequestId, Description,ResourceId) VALUES(@RequestId,@Description,@ResourceId)";
					cmd.Parameters.Add(createParam(cmd, "RequestId",DbType.UInt64, requestId));	
					cmd.Parameters.Add(createParam(cmd, "Description",DbType.String, attachment.Description));		
					cmd.Parameters.Add(createParam(cmd, "ResourceId",DbType.String, attachment.ResourceId));		
					cmd.ExecuteNonQuery();
				}
			}catch(Exception e){
				throw e;	
			}	
		}
		
		/// <summary>
		/// Reads Description and ResourceId by ordinal 2 and 3 of the Attachment row. The rows come
		/// back in the order SQLite returns them.
		/// </summary>
		public List<SubmissionMailRequestAttachment> GetSubmissionMailRequestAttachments(long requestId){
			List<SubmissionMailRequestAttachment> attachments = new List<SubmissionMailRequestAttachment>();
			try{
				SQLiteCommand cmd = _connection.CreateCommand();
				cmd.CommandText = "SELECT * FROM Attachment WHERE RequestId=@RequestId";
				cmd.Parameters.Add(createParam(cmd, "RequestId",DbType.UInt64, requestId));	
				using SQLiteDataReader reader = cmd.ExecuteReader();
				while(reader.Read()){
					SubmissionMailRequestAttachment attachment = new SubmissionMailRequestAttachment();
					attachment.Description = reader.GetString(2);
					attachment.ResourceId = reader.GetString(3);
					attachments.Add(attachment);
				}

			}catch(Exception e){
				throw e;	
			}	
			
			return attachments;
		}
		
		/// <summary>
		/// Deletes every Attachment row for this request.
		/// </summary>
		public void ClearSubmissionMailRequestAttachments(long requestId){
			try{
				SQLiteCommand cmd = _connection.CreateCommand();
				cmd.CommandText = "DELETE FROM Attachment WHERE RequestId=@RequestId";
				cmd.Parameters.Add(createParam(cmd, "RequestId",DbType.UInt64, requestId));	
				cmd.ExecuteNonQuery();
			}catch(Exception e){
				throw e;	
			}	
		}

		#endregion
		
		#region Account Association related methods
		
		
		public void AddAccountAssociation(String emailAccount, String dalvovioAccount, String token, bool SingleSignOn, String firstName, String lastName, String language){
			try{
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					cmd.CommandText = "INSERT INTO AccountAssociation(DalvovioAccount, EMailAccount,Token, SingleSignOn,FirstName, LastName, Language) VALUES(@DalvovioAccount, @EmailAccount, @Token, @SingleSignOn, @Firstname, @LastName, @Language)";
					cmd.Parameters.Add(createParam(cmd, "DalvovioAccount", DbType.String, dalvovioAccount));			
					cmd.Parameters.Add(createParam(cmd, "EMailAccount", DbType.String, emailAccount));			
					cmd.Parameters.Add(createParam(cmd, "Token", DbType.String, token!=null?TokenProtection.Protect(token):null));	
					cmd.Parameters.Add(createParam(cmd, "SingleSignOn", DbType.Int32, SingleSignOn?1:0));
					cmd.Parameters.Add(createParam(cmd, "FirstName", DbType.String, firstName));			
					cmd.Parameters.Add(createParam(cmd, "LastName", DbType.String, lastName));			
					cmd.Parameters.Add(createParam(cmd, "Language", DbType.String, language));			
					cmd.ExecuteNonQuery();

				}
			}catch(Exception e){
				throw e;	
			}
		}
		
		/// <summary>
		/// The row is matched by e-mail, and every other column is overwritten. A null token stores
		/// NULL, and no matching row is not an error. DalvovioAccount is changeable here, but
		/// EMailAccount is not.
		/// </summary>
		public void UpdateAccountAssociation(String emailAccount, String dalvovioAccount, String token, bool singleSignOn, String firstName, String lastName, String language) {
			try {
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					cmd.CommandText = "UPDATE AccountAssociation SET Token=@Token, DalvovioAccount=@DalvovioAccount, SingleSignOn=@SingleSignOn, FirstName=@FirstName, LastName=@LastName, Language=@Language WHERE EMailAccount=@EmailAccount";	
					cmd.Parameters.Add(createParam(cmd, "DalvovioAccount", DbType.String, dalvovioAccount));			
					cmd.Parameters.Add(createParam(cmd, "EmailAccount", DbType.String, emailAccount));			
					cmd.Parameters.Add(createParam(cmd, "Token", DbType.String, token!=null?TokenProtection.Protect(token):null));			
					cmd.Parameters.Add(createParam(cmd, "SingleSignOn", DbType.Int32, singleSignOn ? 1 : 0));	
					cmd.Parameters.Add(createParam(cmd, "FirstName", DbType.String, firstName));
					cmd.Parameters.Add(createParam(cmd, "LastName", DbType.String, lastName));
					cmd.Parameters.Add(createParam(cmd, "Language", DbType.String, language));

					cmd.ExecuteNonQuery();	
				}
			} catch(Exception e){
				throw e;	
			}
		}
		
		/// <summary>
		/// DalvovioAccount and Token may be NULL and map to null. FirstName, LastName and Language are
		/// cast directly, so NULL there throws. Only the first matching row is used, and null is
		/// returned when there is none.
		/// </summary>
		public AccountAssociation GetAccountAssociation(String email){
			AccountAssociation resp = null;
			try{
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					cmd.CommandText = "SELECT * FROM AccountAssociation WHERE EMailAccount=@EmailAccount";
					cmd.Parameters.Add(createParam(cmd, "EmailAccount", DbType.String, email));			
					using SQLiteDataReader reader = cmd.ExecuteReader();
					if(reader.Read()){
						resp = new AccountAssociation {
							Id = (long)reader["Id"],
							EMailAccount = (String) reader["EMailAccount"],
							TaldaDorAccount = (reader["DalvovioAccount"] != DBNull.Value)?(String) reader["DalvovioAccount"]:null,
							Token = (reader["Token"] != DBNull.Value)?TokenProtection.Unprotect((String) reader["Token"]):null,
							SingleSignOn = (Int32) reader["SingleSignOn"] == 1?true:false,
							FirstName = (String) reader["firstName"],
							LastName = (String) reader["lastName"],
							Language = (String) reader["language"]
						};
					}
				}
			} catch(Exception ex){
				throw ex;
			}
			return resp;
		}
		
		/// <summary>
		/// Deletes every association row with this e-mail. No match is not an error.
		/// </summary>
		public void DeleteAccountAssociation(String email){
			try {
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					cmd.CommandText = "DELETE FROM AccountAssociation Where EMailAccount=@EmailAccount";			
					cmd.Parameters.Add(createParam(cmd, "EmailAccount", DbType.String, email));
					cmd.ExecuteNonQuery();	
				}
			} catch(Exception e){
				throw e;	
			}
		}
		
		/// <summary>
		/// Maps every association the same way as GetAccountAssociation, including the null
		/// handling for DalvovioAccount and Token. One row with a NULL name or language column
		/// makes the whole call throw.
		/// </summary>
		public List<AccountAssociation> GetAccountAssociations(){
			List<AccountAssociation> resp = new List<AccountAssociation>();
			try {
				using(SQLiteCommand cmd = _connection.CreateCommand()) {

					cmd.CommandText = "SELECT * FROM AccountAssociation";
					using SQLiteDataReader reader = cmd.ExecuteReader();
					while(reader.Read()){
						AccountAssociation ass = new AccountAssociation {
							Id = (long)reader["Id"],
							EMailAccount = (String) reader["EMailAccount"],
							TaldaDorAccount = (reader["DalvovioAccount"] != DBNull.Value)?(String) reader["DalvovioAccount"]:null,
							Token = (reader["Token"] != DBNull.Value)?TokenProtection.Unprotect((String) reader["Token"]):null,
							SingleSignOn = (Int32) reader["SingleSignOn"] == 1?true:false,
							FirstName = (String) reader["firstName"],
							LastName = (String) reader["lastName"],
							Language = (String) reader["language"]
						};
						resp.Add(ass);
					}
				}
			}catch(Exception e){
				throw e;	
			}
			return resp;
		}
		
		#endregion
		
		#region TaldaDor Account Template related methods

		/// <summary>
		/// Serializes each Template to JSON and inserts it together with its Type and Id as
		/// separate columns. Existing rows are left in place, so ClearAccountTemplates must run
		/// first to avoid duplicate rows. The stored Type comes from template.Type itself.
		/// </summary>
		public void SetAccountTemplates(String dalvovioAccount, List<Template> templates, String templateType){
			try {
				foreach(Template template in templates){
					string templatePropertiesJSON = JsonConvert.SerializeObject(template, new JsonSerializerSettings{ReferenceLoopHandling = ReferenceLoopHandling.Serialize});
					using(SQLiteCommand cmd = _connection.CreateCommand()) {
						cmd.CommandText = "INSERT INTO AccountTemplate(DalvovioAccount, Type, TemplateId, TemplateProperties) VALUES(@DalvovioAccount,@Type,@TemplateId,@TemplateProperties)";

						cmd.Parameters.Add(createParam(cmd, "DalvovioAccount",DbType.String, dalvovioAccount));	
						cmd.Parameters.Add(createParam(cmd, "Type",DbType.String, template.Type));		
						cmd.Parameters.Add(createParam(cmd, "TemplateId",DbType.String, template.Id));		
						cmd.Parameters.Add(createParam(cmd, "TemplateProperties",DbType.String, templatePropertiesJSON));	
						cmd.ExecuteNonQuery();
					}
				}
			}catch(Exception e){
				throw e;	
			}
		}

		/// <summary>
		/// Returns the account's templates of one Type. Each is rebuilt from its stored JSON, and
		/// its Id is then overwritten with the TemplateId column, so the column value wins over any
		/// Id inside the JSON. A row whose JSON is the literal "null" would make DeserializeObject
		/// return null and the Id assignment throw.
		/// </summary>
		public List<Template> GetAccountTemplates(String dalvovioAccount, String templateType){
			List<Template> resp = new List<Template>();
			SQLiteDataReader reader = null;
			try {
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					cmd.CommandText = "SELECT * FROM AccountTemplate WHERE DalvovioAccount=@DalvovioAccount AND Type=@Type";
					cmd.Parameters.Add(createParam(cmd, "DalvovioAccount",DbType.String, dalvovioAccount));	
					cmd.Parameters.Add(createParam(cmd, "Type",DbType.String, templateType));	
					reader = cmd.ExecuteReader();
					while(reader.Read()){
						string templateProperties = (String) reader["TemplateProperties"];
						string type = (String) reader["Type"];
						string templateId = (String) reader["TemplateId"];
						Template t = JsonConvert.DeserializeObject<Template>(templateProperties);
						t.Id = templateId;
						resp.Add(t);
					}
				}
			}catch(Exception e){
				throw e;	
			}finally{
				if(reader != null)
					reader.Close();
			}
			return resp;
		}

		/// <summary>
		/// Removes all of the account's templates of every Type, not just one.
		/// </summary>
		public void ClearAccountTemplates(String dalvovioAccount){
			try {
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					cmd.CommandText = "DELETE FROM AccountTemplate WHERE DalvovioAccount=@DalvovioAccount";
					cmd.Parameters.Add(createParam(cmd, "DalvovioAccount",DbType.String, dalvovioAccount));	
					cmd.ExecuteNonQuery();
				}
			}catch(Exception e){
				throw e;	
			}
		}

		#endregion
		
		#region Decrypted E-Mails handling methods		
		
		/// <summary>
		/// Inserts a body keyed by the pair (MailEntryId, StoreId). Nothing here checks for an
		/// existing row with the same pair.
		/// </summary>
		public void AddDecryptedEmail(String mailEntryId, String storeId, String mailBody){
			try {
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					cmd.CommandText = "INSERT INTO DecryptedEMail(MailEntryId, StoreId,MailBody) VALUES(@MailEntryId,@StoreId,@MailBody)";
					cmd.Parameters.Add(createParam(cmd, "MailEntryId",DbType.String, mailEntryId));			
					cmd.Parameters.Add(createParam(cmd, "StoreId",DbType.String, storeId));			
					cmd.Parameters.Add(createParam(cmd, "MailBody",DbType.String, mailBody));		
					cmd.ExecuteNonQuery();
				}
			}catch(Exception e){
				throw e;	
			}
		}
		
		/// <summary>
		/// Deletes rows matching both keys. A matching entry id in a different store is left
		/// untouched.
		/// </summary>
		public void RemDecryptedEmail(String mailEntryId, String storeId){
			try {
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					cmd.CommandText = "DELETE FROM DecryptedEMail WHERE MailEntryId=@MailEntryId AND StoreId=@StoreId";
					cmd.Parameters.Add(createParam(cmd, "MailEntryId",DbType.String, mailEntryId));			
					cmd.Parameters.Add(createParam(cmd, "StoreId",DbType.String, storeId));		
					cmd.ExecuteNonQuery();
				}
			}catch(Exception e){
				throw e;	
			}
		}
		
		/// <summary>
		/// Returns every stored decrypted mail. Any NULL column throws on the String cast.
		/// </summary>
		public List<DecryptedEmail> GetDecryptedEmails(){
			List<DecryptedEmail> resp = new List<DecryptedEmail>();
			SQLiteDataReader reader = null;
			try {
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					cmd.CommandText = "SELECT * FROM DecryptedEMail";
					reader = cmd.ExecuteReader();
					while(reader.Read()){
						DecryptedEmail mail = new DecryptedEmail {
							EntryId = (String) reader["MailEntryId"],
							StoreId = (String) reader["StoreId"],
							Body = (String) reader["MailBody"]
						};
						resp.Add(mail);
					}
				}
			}catch(Exception e){
				throw e;	
			}finally{
				if(reader != null)
					reader.Close();
			}
			return resp;
		}
		
		/// <summary>
		/// Returns the first row for the key pair, or null when there is none. The table is written
		/// DecryptedEmail here and DecryptedEMail elsewhere; SQLite matches table names
		/// case-insensitively.
		/// </summary>
		public DecryptedEmail GetDecryptedEmail(String mailEntryId, String storeId){
			DecryptedEmail mail = null;
			SQLiteDataReader reader = null;
			try {
				using(SQLiteCommand cmd = _connection.CreateCommand()) {

					cmd.CommandText = "SELECT * FROM DecryptedEmail WHERE MailEntryId=@MailEntryId AND StoreId=@StoreId";
					cmd.Parameters.Add(createParam(cmd, "MailEntryId",DbType.String, mailEntryId));
					cmd.Parameters.Add(createParam(cmd, "StoreId",DbType.String, storeId));
					reader = cmd.ExecuteReader();
					if(reader.Read()){
						mail = new DecryptedEmail {
							EntryId = (String) reader["MailEntryId"],
							StoreId = (String) reader["StoreId"],
							Body = (String) reader["MailBody"]
						};
					}
				}
			}catch(Exception e){
				throw e;	
			}finally{
				if(reader != null)
					reader.Close();
			}
			return mail;
		}
		
		#endregion

		#region Database Transactions
		
		/// <summary>
		/// Builds a parameter on cmd but does not add it, so each caller passes the result to
		/// cmd.Parameters.Add. NoCase is set on the command's collection every time, before any
		/// lookup happens at execution. Several queries here use placeholder names whose case
		/// differs from the parameter name.
		/// </summary>
		private SQLiteParameter createParam(SQLiteCommand cmd, String name, DbType dbType, object val){
			SQLiteParameter param = cmd.CreateParameter();
			cmd.Parameters.NoCase = true;
			param.ParameterName = name;
			param.DbType = dbType;
			param.Value = val;
			return param;
		}
		
		/// <summary>
		/// Closes and disposes the shared connection, then nulls it. A second call finds null and
		/// does nothing. _transaction is not reset here.
		/// </summary>
		public void Destroy(){
			try{
				if(this._connection != null){
					this._connection.Close();
					this._connection.Dispose();
					this._connection = null;
				}
			}catch(Exception e){
				throw e;	
			}
		}
		
		/// <summary>
		/// Begins a transaction only when none is open, so nested calls reuse the outer one instead
		/// of starting another. Commit or Rollback must follow to end it.
		/// </summary>
		public void StartTransaction(){
			if (this._transaction == null) this._transaction = this._connection.BeginTransaction();
		}
		
		/// <summary>
		/// Commits the open transaction and clears the field so a later StartTransaction can begin
		/// a new one. Without an open transaction this is a no-op.
		/// </summary>
		public void Commit() {
			if (this._transaction != null) {
				this._transaction.Commit();
				this._transaction = null;
			}
		}

		/// <summary>
		/// Rolls back everything since StartTransaction and clears the field. Without an open
		/// transaction this is a no-op.
		/// </summary>
		public void Rollback() {
			if (this._transaction != null) {
				this._transaction.Rollback();
				this._transaction = null;
			}
		}
		#endregion
		
		/// <summary>
		/// Inserts a configuration and writes the new rowid back into personalConfig.Id, so the
		/// caller's object identifies its row afterwards. IsActive and LastUpdate are bound as
		/// Boolean and DateTime. The readers cast them straight back to bool and DateTime, so the
		/// column declarations must make the provider return those types.
		/// </summary>
		public void CreatePersonalConfiguration(PersonalConfiguration personalConfig) {
			try{
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					cmd.CommandText = "INSERT INTO PersonalConfiguration(Name,Description,IsActive,DalvovioAccount, LastUpdate, TemplateId,TemplateDescription, TemplateData,AccessLevel,Color, Type) "+
						"VALUES(@Name, @Description, @IsActive, @DalvovioAccount, @LastUpdate, @TemplateId, @TemplateDescription,@TemplateData, @AccessLevel, @Color, @Type)";
					
					cmd.Parameters.Add(createParam(cmd, "Name",DbType.String, personalConfig.Name));	
					cmd.Parameters.Add(createParam(cmd, "Description",DbType.String, personalConfig.Description));	
					cmd.Parameters.Add(createParam(cmd, "IsActive",DbType.Boolean, personalConfig.IsActive));	
					cmd.Parameters.Add(createParam(cmd, "DalvovioAccount",DbType.String, personalConfig.DalvovioAccount));		
					cmd.Parameters.Add(createParam(cmd, "LastUpdate",DbType.DateTime, personalConfig.LastUpdate));
					cmd.Parameters.Add(createParam(cmd, "TemplateId",DbType.String, personalConfig.TemplateId));
					cmd.Parameters.Add(createParam(cmd, "TemplateDescription",DbType.String, personalConfig.TemplateDescription));
					cmd.Parameters.Add(createParam(cmd, "TemplateData",DbType.String, personalConfig.TemplateData));		
					cmd.Parameters.Add(createParam(cmd, "AccessLevel",DbType.Int32, personalConfig.AccessLevel));
					cmd.Parameters.Add(createParam(cmd, "Color",DbType.String, personalConfig.Color));
					cmd.Parameters.Add(createParam(cmd, "Type",DbType.String, personalConfig.Type));
					
					cmd.ExecuteNonQuery();
					
					// The rowid is read on the same connection right after the INSERT, as in
					// AddSubmissionMailRequest.
					cmd.CommandText = "SELECT last_insert_rowId()";

					personalConfig.Id = (long) cmd.ExecuteScalar();
				}
			}catch(Exception e){
				throw e;	
			}
		}
		
		/// <summary>
		/// True when at least one configuration has this exact Name, Type and account. Duplicates
		/// are not prevented by this class.
		/// </summary>
		public bool ExistsPersonalConfiguration(String account, String name, String type){
			try {
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					cmd.CommandText = "SELECT COUNT(*) FROM PersonalConfiguration WHERE Name=@Name AND Type=@Type AND DalvovioAccount=@DalvovioAccount";
					cmd.Parameters.Add(createParam(cmd, "DalvovioAccount",DbType.String, account));	
					cmd.Parameters.Add(createParam(cmd, "Name",DbType.String, name));		
					cmd.Parameters.Add(createParam(cmd, "Type",DbType.String, type));		
					long count = (long) cmd.ExecuteScalar();
					// COUNT(*) arrives boxed as a long. Any value above zero means the
					// configuration exists.
					return count > 0;
				}
			}catch(Exception e){
				throw e;	
			}
		}
		
		/// <summary>
		/// Rewrites every column of the row whose Id is personalConfig.Id, including Name, Type and
		/// account. An Id that matches no row updates nothing and raises no error.
		/// </summary>
		public void UpdatePersonalConfiguration(PersonalConfiguration personalConfig) {
			try{
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					cmd.CommandText = "UPDATE PersonalConfiguration SET Name=@Name,Description=@Description,IsActive=@IsActive, DalvovioAccount=@DalvovioAccount,"+
						"LastUpdate=@LastUpdate, TemplateId=@TemplateId, TemplateDescription=@TemplateDescription, TemplateData=@TemplateData,AccessLevel=@AccessLevel,Color=@Color, Type=@Type "+
						"WHERE Id=@Id";
					
					cmd.Parameters.Add(createParam(cmd, "Id",DbType.Int64, personalConfig.Id));		
					cmd.Parameters.Add(createParam(cmd, "Name",DbType.String, personalConfig.Name));	
					cmd.Parameters.Add(createParam(cmd, "Description",DbType.String, personalConfig.Description));	
					cmd.Parameters.Add(createParam(cmd, "IsActive",DbType.Boolean, personalConfig.IsActive));	
					cmd.Parameters.Add(createParam(cmd, "DalvovioAccount",DbType.String, personalConfig.DalvovioAccount));		
					cmd.Parameters.Add(createParam(cmd, "LastUpdate",DbType.DateTime, personalConfig.LastUpdate));
					cmd.Parameters.Add(createParam(cmd, "TemplateId",DbType.String, personalConfig.TemplateId));
					cmd.Parameters.Add(createParam(cmd, "TemplateDescription",DbType.String, personalConfig.TemplateDescription));
					cmd.Parameters.Add(createParam(cmd, "TemplateData",DbType.String, personalConfig.TemplateData));		
					cmd.Parameters.Add(createParam(cmd, "AccessLevel",DbType.Int32, personalConfig.AccessLevel));
					cmd.Parameters.Add(createParam(cmd, "Color",DbType.String, personalConfig.Color));
					cmd.Parameters.Add(createParam(cmd, "Type",DbType.String, personalConfig.Type));
					
					cmd.ExecuteNonQuery();
				}
			}catch(Exception e){
				throw e;	
			}
		}
		
		/// <summary>
		/// Deletes one configuration by Id. An unknown Id is a no-op.
		/// </summary>
		public void DeletePersonalConfiguration(long id) {
			try{
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					cmd.CommandText = "DELETE FROM PersonalConfiguration WHERE Id=@Id";
					
					cmd.Parameters.Add(createParam(cmd, "Id",DbType.Int64, id));		
					cmd.ExecuteNonQuery();
				}
			}catch(Exception e){
				throw e;	
			}
		}
		
		/// <summary>
		/// Looks up one configuration by account, type and name, returning the first match or null.
		/// A NULL Description becomes String.Empty. Every other column is cast directly, so a NULL
		/// there throws InvalidCastException. The SQL uses lowercase column names, which SQLite
		/// matches case-insensitively.
		/// </summary>
		public PersonalConfiguration ReadPersonalConfiguration(String account, String name, String type){
			PersonalConfiguration personalConfig = null;
			SQLiteDataReader reader = null;
			
			try{
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					
					cmd.CommandText = "SELECT * FROM PersonalConfiguration WHERE dalvovioAccount=@account AND type=@type AND Name=@name ";
					cmd.Parameters.Add(createParam(cmd, "name",DbType.String, name));
					cmd.Parameters.Add(createParam(cmd, "type",DbType.String, type));
					cmd.Parameters.Add(createParam(cmd, "account",DbType.String, account));
					reader = cmd.ExecuteReader();
					if(reader.Read()){
						personalConfig = new PersonalConfiguration {
							Id = (long) reader["Id"],
							Name = (String) reader["Name"],
							Description = reader["Description"] is DBNull?String.Empty: (String) reader["Description"],
							IsActive = (bool) reader["IsActive"],
							DalvovioAccount = (String) reader["DalvovioAccount"],
							LastUpdate = (DateTime) reader["LastUpdate"],
							TemplateId = (String) reader["TemplateId"],
							TemplateDescription = (String) reader["TemplateDescription"],
							TemplateData = (String) reader["TemplateData"],
							AccessLevel = (Int32) reader["AccessLevel"],
							Color = (String) reader["Color"],
							Type = (String) reader["Type"]
						};
					}
				}
			}catch(Exception e){
				throw e;	
			}finally{
				if(reader != null)
					reader.Close();
			}
			return personalConfig;
		}
		
		/// <summary>
		/// Lists an account's configurations of one type, optionally only active ones.
		/// </summary>
		public List<PersonalConfiguration> GetPersonalConfigurations(String account, String type, bool onlyActive) {
			List<PersonalConfiguration> list = new List<PersonalConfiguration>();
			SQLiteDataReader reader = null;
			
			try{
				using(SQLiteCommand cmd = _connection.CreateCommand()) {
					cmd.CommandText = "SELECT * FROM PersonalConfiguration WHERE type=@Type AND dalvovioAccount=@account ";
					// The base text ends in a space, so appending gives "...
					// dalvovioAccount=@account AND IsActive=1". With onlyActive false, rows are
					// returned regardless of IsActive.
					if(onlyActive)
						cmd.CommandText+="AND IsActive=1";
					
					cmd.Parameters.Add(createParam(cmd, "Type",DbType.String, type));
					cmd.Parameters.Add(createParam(cmd, "account",DbType.String, account));
					reader = cmd.ExecuteReader();
					while(reader.Read()){
						// Mapped exactly as in ReadPersonalConfiguration, with the same rule that
						// a NULL Description becomes an empty string.
						PersonalConfiguration personalConfig = new PersonalConfiguration {
							Id = (long) reader["Id"],
							Name = (String) reader["Name"],
							Description = reader["Description"] is DBNull?String.Empty: (String) reader["Description"],
							IsActive = (bool) reader["IsActive"],
							DalvovioAccount = (String) reader["DalvovioAccount"],
							LastUpdate = (DateTime) reader["LastUpdate"],
							TemplateId = (String) reader["TemplateId"],
							TemplateDescription = (String) reader["TemplateDescription"],
							TemplateData = (String) reader["TemplateData"],
							AccessLevel = (Int32) reader["AccessLevel"],
							Color = (String) reader["Color"],
							Type = (String) reader["Type"]
						};
						list.Add(personalConfig);
					}
				}
			}catch(Exception e){
				throw e;	
			}finally{
				if(reader != null)
					reader.Close();
			}
			return list;
		}
	}
}
