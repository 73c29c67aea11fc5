/*
 * Checks loaded config tables against the rules listed in the ConfigRelations table, logs each
 * violation and returns false if any rule failed. Verify first scans ConfigRelations twice to fill
 * two static lookups: the value sets of primary-key fields (rows with both the not-null and unique
 * bits) and the value sets of fields named as external references. It then walks ConfigRelations
 * again and checks each row's table field against one of those lookups (a foreign key or an
 * external reference) or against its own not-null, unique and bound flags. The lookups must be
 * filled before that pass, because the checks only read them.
 */
using System.Collections.Generic;



using System.Xml.Serialization;



public class ConfigTableVerify
{

	#region Load


	/// <summary>
	/// Does not stop at the first failure, so one call logs every problem it finds. The result is
	/// false if either build step or any row check failed.
	/// </summary>
	public static bool Verify()
	{
		bool ret = true;

		// build primary key form configRelations
		if(!_BuildPrimaryKeys()) { ret = false; }

		if(!_BuildExternalFields()) { ret = false; }

		// verify table constraint
		string fileName = string.Empty;
		DataTable.NiceTable table = null;

		foreach(var pair in DataCenter.mConfigRelations.GetAllRecord())
		{			
			var record = pair.Value;
			if(record == null) { continue; }
			
			string field = record["FIELD_NAME"];
			string masterTable = record["TABLE_NAME"];

			// A row missing its table or field name only logs a warning and does not change the
			// result.
			if(string.IsNullOrEmpty(masterTable) || string.IsNullOrEmpty(field))
			{
				int index = record["INDEX"];
				LOG.logWarn(string.Format("TableVerifyer: invalid row at index {0} of <ConfigRelations>", index));
				continue;
			}


			// Only rows whose constraint is exactly 3 are skipped, because their tables were
			// already checked while building the keys. A row with 7 has the same two bits plus the
			// bound bit, so it still goes through the self checks.
			int constraint = record["CONSTRAINT"];
			
			// ignore primary key
			if(constraint == (int)ConfigTableVerify.eRelation.ePrimaryKey) { continue; }
			
			// reload constraint table
			if(table == null || fileName != masterTable)
			{
				// The table is fetched again only when TABLE_NAME differs from the previous row's,
				// so consecutive rows for one table share a single lookup. A null result is
				// retried on the next row because table == null forces a reload.
				table = TableManager.GetTable(masterTable);
				fileName = masterTable;
			}
			
			if(table == null) 
			{ 
				LOG.logError(string.Format("TableVerifyer: table of <{0}> was NOT loaded!", fileName));
				ret = false;
				continue;
			}

			if(!_VerifyConstraint(record, table)) { ret = false; }
		}


		
		if(ret)
		{
			LOG.log("TableVerifyer: config table constraint verify OK.\r\n");
		}
		
		return ret;
	}

	/// <summary> load primary keys from configRelations. (validate too)

	/// </summary>
	private static bool _BuildPrimaryKeys()
	{
		bool ret = true;

		
		foreach(var pair in DataCenter.mConfigRelations.GetAllRecord())
		{
			var record = pair.Value;
			if(record == null) { continue; }
			
			string field = record["FIELD_NAME"];
			string masterTable = record["TABLE_NAME"];
			if(string.IsNullOrEmpty(masterTable) || string.IsNullOrEmpty(field)) {  continue; }

			
			int constraint = record["CONSTRAINT"];
			// Any constraint with both bits 1 and 2 set (3 or 7) registers a primary key. Only the
			// first such row per table is used. mPrimaryTables is static and is not cleared here,
			// so a table registered by an earlier call is not rebuilt.
			if((constraint & (int)ConfigTableVerify.eRelation.eUnNull) > 0
			   && (constraint & (int)ConfigTableVerify.eRelation.eUniqueKey) > 0
			   && !mPrimaryTables.ContainsKey(masterTable))
			{
				var table = TableManager.GetTable(masterTable);
				if(table == null) 
				{
					int index = record["INDEX"];
					LOG.logError(string.Format("TableVerifyer: invalid row at index {0} of <ConfigRelations>: table<{1}> NOT exists!",
					             	index, masterTable));
					ret = false;
					continue; 
				}

				PrimaryKey pk = new PrimaryKey();
				pk.mFieldName = field;
				// If the key column holds a null or duplicate value, the table is left
				// unregistered. Every foreign key that points at it then fails later with a "has
				// no primary Key" error.
				if(!_VerifyPrimaryKey(table, field, pk.mValues))
				{
					ret = false;
					continue;
				}
			
				mPrimaryTables.Add(masterTable, pk);
			}
		}



		return ret;
	}
	
	private static bool _BuildExternalFields()
	{
		bool ret = true;
		
		
		foreach(var pair in DataCenter.mConfigRelations.GetAllRecord())
		{
			var record = pair.Value;
			if(record == null) { continue; }

			// Only rows with both EXTERNAL and EXTERNAL_FIELD set take part. One value set is
			// built per (table, field) pair and reused when several rows reference the same pair.
			string field = record["EXTERNAL_FIELD"];
			string masterTable = record["EXTERNAL"];
			if(string.IsNullOrEmpty(masterTable) || string.IsNullOrEmpty(field)) {  continue; }


			var table = TableManager.GetTable(masterTable);
			if(table == null) 
			{
				int index = record["INDEX"];
				LOG.logError(string.Format("TableVerifyer: invalid row at index {0} of <ConfigRelations>: table<{1}> NOT exists!",
				                           index, masterTable));
				ret = false;
				continue; 
			}

			if(!mExternalTables.ContainsKey(masterTable))
			{
				mExternalTables.Add(masterTable, new Dictionary<string, ExternalField>());					
			}
			var fieldMap = mExternalTables[masterTable];
			if(!fieldMap.ContainsKey(field))
			{
				fieldMap.Add(field, new ExternalField());
				var ef = fieldMap[field];
				ef.mFieldName = field;
				_BuildExternalFiled(table, field, ef.mValues);
			}
		}
		


		return ret;
	}

	/// <summary>
	/// Maps each positive value of keyField to its 1-based row position. rowIndex also counts null
	/// records, so positions follow enumeration order. Repeated values keep their first position
	/// and values ≤ 0 are ignored, with no error logged. For example, values 4, 0, 4, 9 give {4:1,
	/// 9:4}.
	/// </summary>
	private static void _BuildExternalFiled(DataTable.NiceTable externalTable, string keyField, Dictionary<int, int> fields)
	{
		int rowIndex = 0;
		foreach(var pair in externalTable.GetAllRecord())
		{
			rowIndex++;
			var tableRecord = pair.Value;
			if(tableRecord == null) { continue; }

			int v = tableRecord.get(keyField);
			if(v <= 0) { continue; }

			if(fields.ContainsKey(v)) { continue; }

			fields.Add(v, rowIndex);
		}
	}

	/// <summary>
	/// Fills keys with value → row position. A value ≤ 0 or a repeated value logs an error and sets
	/// the result to false, but the scan continues, so keys ends up holding the first occurrence of
	/// each valid value. For example, values 5, 5, 0, 7 give {5:1, 7:4} and return false.
	/// </summary>
	private static bool _VerifyPrimaryKey(DataTable.NiceTable tableToVerify, string keyField, Dictionary<int, int> keys)
	{
		bool ret = true;

		int rowIndex = 0;
		var keyDict = keys;

		foreach(var pair in tableToVerify.GetAllRecord())
		{
			rowIndex++;
			var tableRecord = pair.Value;
			if(tableRecord == null) { continue; }

			int v = tableRecord.get(keyField);
			if(v <= 0) 
			{ 	
				var tn = tableToVerify.mTableIndex;
				LOG.logError(string.Format("TableVerifyer: invalid row at index {0} of {1}: primary key constraint at field {2} failed: NULL value found!", 
				           rowIndex, tn, keyField));
				ret = false;
				continue; 
			}

			if(keyDict.ContainsKey(v)) 
			{ 
				var tn = tableToVerify.mTableIndex;
				LOG.logError(string.Format("TableVerifyer: invalid row at index {0} of {1}: primary key constraint at field{2}failed: duplicated value found!",
				           rowIndex, tn, keyField));				
				ret = false;
				continue; 
			}

			keyDict.Add(v, rowIndex);
		}

		return ret;
	}

	#endregion

	
	#region verify
	
	/// <summary>
	/// Keyed by TABLE_NAME and filled by _BuildPrimaryKeys. mExternalTables is keyed by EXTERNAL,
	/// then by EXTERNAL_FIELD.
	/// </summary>
	private static Dictionary<string, PrimaryKey> mPrimaryTables = new Dictionary<string, PrimaryKey>();
	private static Dictionary<string, Dictionary<string, ExternalField>> mExternalTables = new Dictionary<string, Dictionary<string, ExternalField>>();
	
	
	/// <summary>
	/// Self checks run only when EXTERNAL is empty. With EXTERNAL set, an empty EXTERNAL_FIELD
	/// sends the row to the primary-key lookup, since _BuildExternalFields skipped such rows;
	/// otherwise it goes to the external-field lookup.
	/// </summary>
	private static bool _VerifyConstraint(DataTable.DataRecord constraintRecord, DataTable.NiceTable masterTable)
	{
		// external config table constraint
		string externalTable = constraintRecord["EXTERNAL"];
		if(!string.IsNullOrEmpty(externalTable))
		{

			// 外键表配置使用 <表名> <字段名> (asp数据库的标准做法) 或 <表名> <外键字段名> <引用字段名> 两种风格 （asp变态风格)

			string reference = constraintRecord["EXTERNAL_FIELD"];

			// <表名> <字段名> 风格
			if(string.IsNullOrEmpty(reference))
			{
				if(!_CheckForeignKey(masterTable, constraintRecord)) return false;
			}
			else // <表名> <外键字段名> <引用字段名> 风格
			{
				if(!_CheckExternalField(masterTable, constraintRecord)) return false;
			}

			return true;
		}
		
		// self check constraint
		if(!_CheckConstraint(masterTable, constraintRecord)) return false;
	
		return true;
	}

	
	/// <summary> 外键让表格一对一配置更健壮。

	/// </summary>
	private static bool _CheckForeignKey(DataTable.NiceTable masterTable, DataTable.DataRecord constraintRecord)
	{
		string externalTable = constraintRecord["EXTERNAL"];
		int index = constraintRecord["INDEX"];
		// The referenced table must have been registered by _BuildPrimaryKeys; otherwise no rows
		// are checked.
		if(!mPrimaryTables.ContainsKey(externalTable))
		{
			LOG.logError(string.Format("TableVerifyer:  table<{0}> has no primary Key (FK constraint failed at index {1} of <ConfigRelations>)", externalTable, index));
			return false;
		}
		
		bool ret = true;
		
		string field = constraintRecord["FIELD_NAME"];
		int constraint = constraintRecord["CONSTRAINT"];
		
		int rowIndex = 0;
		
		foreach(var pair in masterTable.GetAllRecord())
		{
			rowIndex++;
			var tableRecord = pair.Value;
			if(tableRecord == null) { continue; }
			
			int fkValue = tableRecord.get(field);
			// A missing key value (≤ 0) is an error only when the constraint is exactly 1. Any
			// other constraint value, such as 3 or 5, lets the field stay empty.
			if(fkValue <= 0) 
			{ 
				if(constraint == (int)eRelation.eUnNull)
				{
					int recordId = _TryGetRecordIdOfTable(masterTable, tableRecord);
					LOG.logError(string.Format("TableVerifyer: Foreign Key value NOT provided at table<{0}>, row:{1}[ID:{2}]; FK field:[{3}] (FK constraint failed, at index {4} of <ConfigRelations>)", 
					                           externalTable, rowIndex, recordId, field, index));							
					ret = false;	
				}
				continue; 
			}
			
			
			var p = mPrimaryTables[externalTable];
			var dict = p.mValues;
			// Every positive value must appear among the referenced table's primary-key values.
			if(!dict.ContainsKey(fkValue))
			{
				int recId = _TryGetRecordIdOfTable(masterTable, tableRecord);
				LOG.logError(string.Format("TableVerifyer: Foreign Key value of {0} was NOT exists at table<{1}>! (table<{2}>, row:{3}[ID:{4}]; FK field:[{5}]) (FK constraint failed, at index {6} of <ConfigRelations>)",
				                           fkValue, externalTable, masterTable.mTableIndex, rowIndex, recId, field, index));

				ret = false;	
				continue; 
			}
		}
		
		return ret;
	}
	
	private static bool _CheckExternalField(DataTable.NiceTable masterTable, DataTable.DataRecord constraintRecord)
	{
		string externalTable = constraintRecord["EXTERNAL"];
		int index = constraintRecord["INDEX"];
		// The external table is absent when GetTable returned null for it during
		// _BuildExternalFields.
		if(!mExternalTables.ContainsKey(externalTable))
		{
			LOG.logError(string.Format("TableVerifyer:  table{0} has no external field (external constraint failed at index {1} of <ConfigRelations>)", externalTable, index));
			return false;
		}
		
		
		string field = constraintRecord["FIELD_NAME"];
		int constraint = constraintRecord["CONSTRAINT"];
		string reference = constraintRecord["EXTERNAL_FIELD"];
		if(string.IsNullOrEmpty(reference)) { return true; }


		bool ret = true;
		
		int rowIndex = 0;
		
		foreach(var pair in masterTable.GetAllRecord())
		{
			rowIndex++;
			var tableRecord = pair.Value;
			if(tableRecord == null) { continue; }
			
			int fkValue = tableRecord.get(field);
			if(fkValue <= 0) 
			{ 
				if(constraint == (int)eRelation.eUnNull)
				{
					int recordId = _TryGetRecordIdOfTable(masterTable, tableRecord);
					LOG.logError(string.Format("TableVerifyer: external value NOT provided at table{0}, row:{1}[ID:{2}]; external field:[{3}] (external constraint  failed, at index {4} of <ConfigRelations>)", 
					                           externalTable, rowIndex, recordId, field, index));						
					ret = false;	
				}
				continue; 
			}
			
			var p = mExternalTables[externalTable];
			// This entry exists because _BuildExternalFields built it from this same relation
			// row's EXTERNAL and EXTERNAL_FIELD.
			var ef = p[reference];
			var dict = ef.mValues;
			if(!dict.ContainsKey(fkValue))
			{
				int recordId = _TryGetRecordIdOfTable(masterTable, tableRecord);
				LOG.logError(string.Format("TableVerifyer: external value of {0} was NOT exists at table<{1}>[{2}]! (table<{3}>, row:{4}[ID:{5}]; external field:[{6}]) (external constraint  failed, at index {7} of <ConfigRelations>)",
				                           fkValue, externalTable, reference, masterTable.mTableIndex, rowIndex, recordId, field, index));
				ret = false;	
				continue; 
			}
		}
		
		return ret;
	}
	
	
	private static bool _CheckConstraint(DataTable.NiceTable masterTable, DataTable.DataRecord constraintRecord)
	{
		int constraint = constraintRecord["CONSTRAINT"];
		int index = constraintRecord["INDEX"];
		string field = constraintRecord["FIELD_NAME"];
		// Constraint values above 0 are read as the bit flags of eRelation.
		if(constraint <= 0)
		{
			LOG.logError(string.Format("TableVerifyer: invalid row at index {0} of <ConfigRelations>: unknown constraint type of {1}", index, constraint));
			return false;
		}
		
		bool unNull = (constraint & (int)eRelation.eUnNull) != 0;
		bool unique = (constraint & (int)eRelation.eUniqueKey) != 0;
		bool bounded = (constraint & (int)eRelation.eBounded) != 0;
		
		// read value from another table field
		int lowerBound = 0;
		int upLimit = 0;
		// Bounds come from CONST_PARAM1 and CONST_PARAM2 only when the bound bit is set.
		if(bounded)
		{
			lowerBound = constraintRecord["CONST_PARAM1"];
			upLimit = constraintRecord["CONST_PARAM2"];
		}
		
		// Runs whenever lowerBound is still 0, including on unbounded rows. It then reads the
		// value from the table named by P1_TABLE, using P1_ID and P1_FIELD. If that table is not
		// loaded, the bound stays 0.
		if(lowerBound == 0)
		{
			string tableName = constraintRecord["P1_TABLE"];
			if(!string.IsNullOrEmpty(tableName))
			{
				var externalTable = TableManager.GetTable(tableName);
				string pId = constraintRecord["P1_FIELD"];
				string pKey = constraintRecord["P1_ID"];
				if(externalTable != null)
				{
					lowerBound = (int)externalTable.GetData(pKey, pId);
				}
			}
		}
		
		// Same fallback for the upper limit, using the P2_ columns.
		if(upLimit == 0)
		{
			string tableName = constraintRecord["P2_TABLE"];
			if(!string.IsNullOrEmpty(tableName))
			{
				var externalTable = TableManager.GetTable(tableName);
				string pId = constraintRecord["P2_FIELD"];
				string pKey = constraintRecord["P2_ID"];
				if(externalTable != null)
				{
					upLimit = (int)externalTable.GetData(pKey, pId);
				}
			}
		}
		
		// all set			
		Dictionary<int, int> uniqueDict = new Dictionary<int, int>();
		
		// uniqueDict is created fresh on each call, so uniqueness is checked only within this
		// table's field.
		int rowIndex = 0;
		bool ret = true;
		foreach(var pair in masterTable.GetAllRecord())
		{	
			rowIndex++;
			var record = pair.Value;
			if(record == null) { continue; }
			
			// different data type
			Data value = record.get(field);
			// The cell is read both as a string, to test emptiness, and as an int, for the unique
			// and bound comparisons.
			string valueAsString = value;

			// Each failing row logs at most one error, because every failure skips the rest of the
			// checks with continue.
			if(unNull && string.IsNullOrEmpty(valueAsString)) 
			{ 	
				LOG.logError(string.Format("TableVerifyer: UnNull constraint failed at index {0} of <ConfigRelations>: check table{1} at field{2}", index, masterTable.mTableIndex, field));
				ret = false;
				continue; 
			} 
			
			if(unique && !string.IsNullOrEmpty(valueAsString))
			{				
				int valueAsInt = value;
				if(uniqueDict.ContainsKey(valueAsInt))
				{
					int recordId = _TryGetRecordIdOfTable(masterTable, record);
					LOG.logError(string.Format("TableVerifyer: Unique constraint failed at index {0} of <ConfigRelations>: check table{1} at field{2}, row:{3}, value:{4} (Id:{5})", 
					                           index, masterTable.mTableIndex, field, rowIndex, valueAsInt, recordId));
					ret = false;
					continue;
				}	
				else
				{
					uniqueDict.Add(valueAsInt, rowIndex);
				}
			}
			
			if(bounded && !string.IsNullOrEmpty(valueAsString))
			{
				int valueAsInt = value;
				// A negative lower bound turns off the lower check, and an upper limit of 0 means
				// there is none. For example, with CONST_PARAM1 = 5, CONST_PARAM2 = 0 and no
				// P2_TABLE, a value of 3 fails and 100 passes.
				if(lowerBound >= 0  && valueAsInt < lowerBound)
				{
					int recordId = _TryGetRecordIdOfTable(masterTable, record);
					LOG.logError(string.Format("TableVerifyer: Bound constraint failed at index {0} of <ConfigRelations>: check table{1} at field{2}, row:{3}, value:{4} (Id:{5})",
					                           index, masterTable.mTableIndex, field, rowIndex, valueAsInt, recordId));
					ret = false;
					continue;
				}
				else if(upLimit > 0 && valueAsInt > upLimit)
				{
					int recordId = _TryGetRecordIdOfTable(masterTable, record);
					LOG.logError(string.Format("TableVerifyer: Bound constraint failed at index {0} of <ConfigRelations>: check table{1} at field{2}, row:{3}, value:{4} (Id:{5})",
					                           index, masterTable.mTableIndex, field, rowIndex, valueAsInt, recordId));
					ret = false;
					continue;
				}
			}

		}
		
		return ret;
	}

	/// <summary>
	/// Used only for error messages. If mPrimaryTables holds an entry under the table's
	/// mTableIndex, that entry's key field is read. Otherwise ID is read, falling back to INDEX
	/// when ID ≤ 0.
	/// </summary>
	private static int _TryGetRecordIdOfTable(DataTable.NiceTable table, DataTable.DataRecord record)
	{
		// try with __primary record
		int recordId = 0;
		if(mPrimaryTables.ContainsKey(table.mTableIndex))
		{
			recordId = record[mPrimaryTables[table.mTableIndex].mFieldName];
		}
		else
		{
			// get record id
			recordId = record["ID"];
			if(recordId <= 0) { recordId = record["INDEX"]; }
		}

		return recordId;
	}


	/// <summary>
	/// mValues maps each key value to its 1-based row position in the table.
	/// </summary>
	private class PrimaryKey
	{
		public string mFieldName = string.Empty;
		public Dictionary<int, int> mValues = new Dictionary<int, int>();
	}

	/// <summary>
	/// mValues maps each referenced value to the first row position where it appears.
	/// </summary>
	private class ExternalField
	{
		public string mFieldName = string.Empty;
		public Dictionary<int, int> mValues = new Dictionary<int, int>();
	}
	
	
	/// <summary>
	/// Values are bit flags: 1 is not-null, 2 is unique and 4 is bounded. 3, 5, 6 and 7 are their
	/// combinations, and ePrimaryKey equals not-null plus unique.
	/// </summary>
	private enum eRelation
	{
		eUnNull = 1,
		eUniqueKey = 2,
		ePrimaryKey = 3,
		eBounded = 4,
		eBoundUnNullable = 5,
		eBoundedUnique = 6,
		eBoundedUniqueUnNullable = 7,
	}

	#endregion
}
