/*
 * Holds named string values that can also be reached through a separate index key, using one
 * dictionary from name to value and one from index to name. Add fills both, SetValueByIndex and
 * getValueByIndex go through the index map, and the remaining accessors read or write by name
 * directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TelneTro
{
	public class TelneTroBaseLineData
	{		
		Dictionary<string, string> _nameToValues = new Dictionary<string, string>();
		Dictionary<string, string> _indexToNames = new Dictionary<string, string>();
		
		public TelneTroBaseLineData()
		{
			
		}
		
		/// <summary>
		/// A duplicate name or index is logged and the existing entry is overwritten, so the latest
		/// Add wins. Example: Add("1","a","x") then Add("2","a","y") leaves a equal to y, with both
		/// indexes pointing at a.
		/// </summary>
		internal void Add( string index, string name, string value )
		{
			try
			{
				_nameToValues.Add( name, value );
			}
			catch( Exception e )
			{
				Debug.LogError( "BaslineData already contains: " + name + " ... value = " + _nameToValues[ name ] + " / " + value );
				Debug.Log( "Exception: " + e.Message + "\n" + e.StackTrace );
				_nameToValues[ name ] = value;
			}
			try
			{
				_indexToNames.Add( index, name );
			}
			catch( Exception e )
			{
				Debug.Log( "BaslineData already contains: " + name + " ... value = " + _nameToValues[ name ] + " / " + value );
				Debug.Log( "Exception: " + e.Message + "\n" + e.StackTrace );
				_indexToNames[ index ] = name;
			}
		}
		
		/// <summary>
		/// An unknown index is logged and ignored; a known index whose name has no value entry gets
		/// one.
		/// </summary>
		internal void SetValueByIndex( string index, string value )
		{
			string nameLookup = getNameByIndex( index );
			if ( nameLookup != null )
			{
				_nameToValues[ nameLookup ] = value;
			}
			else
			{
				Debug.LogError( GetType() + ".SetValueByIndex(" + index + ") - index missing" );
			}
		}
		
		public string this[string name]
		{
			get
			{
				return _nameToValues[ name ];
			}
			set
			{
				_nameToValues[ name ] = value;
			}
		}
		
		/// <summary>
		/// Returns defaultVal when the name is missing; TryGetValue overwrites returnValue, so the
		/// final return is needed.
		/// </summary>
		public string getValueByName( string name, string defaultVal )
		{
			string returnValue = defaultVal;
			
			if ( _nameToValues.TryGetValue( name, out returnValue ) == true )
			{
				return returnValue;
			}
			
			return defaultVal;
		}
		
		public string getValueByName( string name )
		{
			return _nameToValues[ name ];
		}
		
		public string getNameByIndex( string index )
		{
			if ( _indexToNames.ContainsKey( index ) == true )
			{
				return _indexToNames[ index ];
			}
			return null;
		}
		
		/// <summary>
		/// Throws KeyNotFoundException for an unknown index, unlike getNameByIndex, which returns
		/// null.
		/// </summary>
		public string getValueByIndex( string index )
		{
			return getValueByName( _indexToNames[ index ] );
		}
		
		/// <summary>
		/// Counts names, which can be fewer than indexes when several indexes share a name.
		/// </summary>
		public int Count
		{
			get
			{
				return _nameToValues.Count;
			}
		}
		
		/// <summary>
		/// Returns the live dictionary, so changes made by the caller alter this object.
		/// </summary>
		public Dictionary<string, string> GetNameToValuesDictionary()
		{
			return _nameToValues;
		}
		
		public override string ToString()
		{
			string returnValue = GetType() + "";
			foreach( string index in _indexToNames.Keys )
			{
				returnValue += "[" + index + "," + getNameByIndex( index ) + "," + getValueByIndex( index ) + "]\n";
			}
			return returnValue;
		}
	}
}
