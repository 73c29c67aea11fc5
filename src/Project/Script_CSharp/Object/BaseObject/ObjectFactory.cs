/*
 * Base for per-type object factories: subclasses give the object type and a new instance, and
 * GetConfig fetches the type's record from GetConfigTable at the index _GetConfigIndex returns,
 * which by default is the config index unchanged, ignoring level.
 */
using UnityEngine;



public abstract class ObjectFactory
{
	abstract public OBJECT_TYPE GetObjectType();
	abstract public BaseObject NewObject();

	virtual public   string			GetConfigTableFile()									{ return null; }
	virtual public   DataTable.NiceTable		GetConfigTable()									{ return DataCenter.mMonsterConfigTable; }
	public virtual   int				_GetConfigIndex( int configIndex, int level )	{ return configIndex; }
	public virtual DataTable.DataRecord	GetConfig( int configIndex, int level )  
	{
		if( GetConfigTable() == null )
		{
			LOG.logError("Config table no exist > " + GetObjectType().ToString() );
			return null;
		}

		DataTable.DataRecord config = GetConfigTable().GetRecord( _GetConfigIndex( configIndex, level ) );
		// A missing record is only logged, and null is still returned to the caller.
		if( config == null )
		{
			LOG.log(" Error: check table [" + GetObjectType().ToString() + "], no exist config >>>" + configIndex );
		}
		
		return config;
	}
}
