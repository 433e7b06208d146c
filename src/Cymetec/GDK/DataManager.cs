using System;
using System.Collections.Generic;
using Cymetec.GDK;
using Cymetec.GDK.Extensions;
using UnityEngine;

namespace Cymetec.GDK
{
/// <summary>
/// Singleton cache of server data keyed by Id. Reading cache triggers a refresh when the data is
/// stale, and results are merged into both the list and the Id dictionary.
/// </summary>
public abstract class DataManager<DataType, IndexType> : MonoSingleton<DataManager<DataType, IndexType>> where DataType: IUnique<IndexType>, new() where IndexType: new() {
	
	private Dictionary<object, DataType> _internalDictionary = new Dictionary<object, DataType>();
	private string _dataTypeName;
	private Type _dataType;
	private DataCache _cache;
	private RPCForData _rpc;
	
	[Serializable]
	public class DataCache
	{
		public DateTime modified;
		public List<DataType> data;
		public IndexType first;
		public IndexType last;
		public int? count;
		
		public DataCache()
		{
			data = new List<DataType>();
			first = default(IndexType);
			last = default(IndexType);
			count = default(int?);
		}
	}
	
	// Overridable
	public virtual Dictionary<string, System.Object> requestParams
	{
		get
		{
			return null;
		}
	}
	
	public virtual bool valid
	{
		get
		{
			// Invalid with no cache, or when the last modification is more than one hour old.
			return !(_cache == null || _cache.modified < DateTime.Now.Subtract(new TimeSpan(1,0,0)));
		}
	}
	
	private Type typeOfDataType
	{
		get
		{
			if(_dataType == null)
			{
				_dataType = typeof(DataType);
			}
			return _dataType;
		}
	}
	
	// Abstract methods/properties

	public abstract string url { get; }
	
	// Virtual properties (default to true)

	public virtual bool serverBacked { get { return true; } }
	public virtual bool cacheBacked { get { return true; } }
	public virtual bool sharded { get { return true; } }
	public virtual int shardSize { get { return 100; } }
	
	// Private properties

	private string dataTypeName {
		get {
			if(string.IsNullOrEmpty(_dataTypeName))
			{
				_dataTypeName = typeOfDataType.Name;
			}
			
			return _dataTypeName;
		}
	}
	

	// Virtual properties (default to false)

	public virtual bool synchronous { get { return !serverBacked; } }

	
	// Virtual methods

	public virtual DataCache UpdateRemote()
	{
		throw new System.NotSupportedException(string.Format ("DataManager.UpdateRemote: No synchronous update is supported by this method."));
	}
	
	public virtual void UpdateRemoteAsync()
	{	
		_rpc.Call(result => {
			if(result.Error == null) {
				// Cache the results
				cache = new DataCache() {
					data = result.Data,
					modified = DateTime.Now
				};
			}
		}, false, false, requestParams);
	}

	protected virtual DataCache cache {
		get {
			// Loads from disk only once, while _cache is still null, and indexes what it loaded by
			// Id. Staleness is then checked on every read.
			if(cacheBacked && _cache == null){
				_cache = Cache.Load<DataCache>(dataTypeName);
				_cache.data.ForEach(item => _internalDictionary[item.Id] = item);
			}
			
			// The async path returns the old (or null) cache now, and the setter fills it in
			// later.
			if(!valid){
				if(synchronous)
				{
					UpdateRemote();
				}
				else
				{
					UpdateRemoteAsync();
				}
			}
			
			return _cache;
		}
		set {
			// Gross edge case
			if(_cache == null && value != null && value.data != null) {
				_cache = value;
				for (int i = 0; i < value.data.Count; i++) {
					_internalDictionary[value.data [i].Id] = value.data [i];
				}
			}
			// Useful case. Maybe.
			else if(value == null) {
				return;
			}
			// Pass on and set the cache
			else {
				// Later loads keep existing objects. Known Ids have the incoming item's fields
				// copied onto them, and new Ids are appended and indexed.
				for(int i = 0; i < value.data.Count; i++) {
					if(_internalDictionary.ContainsKey(value.data[i].Id))
						Serialization.ShallowCopy(value.data[i], _internalDictionary[value.data[i].Id]);
					else {
						// Add it to the data *and* the dictionary
						_cache.data.Add(value.data[i]);
						_internalDictionary[value.data[i].Id] = value.data[i];
					}
				}
			}	
			
			// Refreshes the timestamp so valid holds for another hour. Disk persistence happens
			// only when cacheBacked is true.
			_cache.modified = DateTime.Now;
			
			if(cacheBacked)
				Cache.Save(dataTypeName, _cache);
		}
	}
	
	public virtual DataType this[IndexType id]
	{
		get
		{
			// Reading cache may start a refresh. An Id missing from the dictionary throws
			// KeyNotFoundException.
			if(cache != null)
				return _internalDictionary[id];
			
			throw new System.InvalidOperationException(string.Format("DataManager: Failed to load cache when accessing object {0}", id));
		}
	}
	
	public virtual List<DataType> Data
	{
		get
		{
			DataCache current = cache;
			return current != null ? current.data : new List<DataType>();
		}
	}


	//
	// Initialization
	// 

	protected override void Awake()
	{
		base.Awake();
		// The RPC component must exist before any cache read, because UpdateRemoteAsync calls it
		// directly.
		_rpc = gameObject.AddComponent<RPCForData>();
		_rpc._internalURL = url;
	}

	//
	// Private RPC class
	//
	class RPCForData : RPC<List<DataType>>
	{
		public string _internalURL;
		
		public override string url 
		{
			get
			{
				return _internalURL;
			}
		}
	}
}
}
