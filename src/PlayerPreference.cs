using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A value kept in PlayerPrefs under a key: read on every get, written on set; onchange gets the
/// new value when it changes. Bools and enums are stored as ints, DateTimes as ticks in a string.
/// </summary>
[Serializable]
public abstract class PlayerPreferenceBase<T>
{
	public string key;
	public T def;
	public event Action<T> onchange=delegate {};
	protected T read(string k)
	{
		if(!PlayerPrefs.HasKey(k))
			return def;
		object o;
		if(typeof(T)==typeof(bool))
			o=PlayerPrefs.GetInt(k)!=0;
		else if(typeof(T)==typeof(int))
			o=PlayerPrefs.GetInt(k);
		else if(typeof(T)==typeof(float))
			o=PlayerPrefs.GetFloat(k);
		else if(typeof(T)==typeof(string))
			o=PlayerPrefs.GetString(k);
		else if(typeof(T)==typeof(DateTime))
			o=new DateTime(long.Parse(PlayerPrefs.GetString(k)));
		else
			o=Enum.ToObject(typeof(T),PlayerPrefs.GetInt(k));
		return (T)o;
	}
	protected void write(string k,T v)
	{
		if(EqualityComparer<T>.Default.Equals(read(k),v))
			return;
		object o=v;
		if(o is bool)
			PlayerPrefs.SetInt(k,(bool)o?1:0);
		else if(o is int)
			PlayerPrefs.SetInt(k,(int)o);
		else if(o is float)
			PlayerPrefs.SetFloat(k,(float)o);
		else if(o is string)
			PlayerPrefs.SetString(k,(string)o);
		else if(o is DateTime)
			PlayerPrefs.SetString(k,((DateTime)o).Ticks.ToString());
		else
			PlayerPrefs.SetInt(k,Convert.ToInt32(o));
		onchange(v);
	}
}
[Serializable]
public class PlayerPreferenceOf<T>
	:PlayerPreferenceBase<T>
{
	public T val{get{return read(key);}set{write(key,value);}}
}
/// <summary>
/// Element i is kept under key_i.
/// </summary>
[Serializable]
public class PlayerPreferenceArray<T>
	:PlayerPreferenceBase<T>
{
	public T this[int i]{get{return read(key+"_"+i);}set{write(key+"_"+i,value);}}
}
[Serializable]
public class PlayerPreference:PlayerPreferenceOf<int>{}
[Serializable]
public class PlayerPreferenceTransaction:PlayerPreference{}
[Serializable]
public class PlayerPreferenceBool:PlayerPreferenceOf<bool>{}
[Serializable]
public class PlayerPreferenceFloat:PlayerPreferenceOf<float>{}
[Serializable]
public class PlayerPreferenceString:PlayerPreferenceOf<string>
{
	// As for a string serialised by the engine, the default is empty rather than null.
	public PlayerPreferenceString(){def=string.Empty;}
}
[Serializable]
public class PlayerPreferenceDateTime:PlayerPreferenceOf<DateTime>{}
[Serializable]
public class PlayerPreferenceEnum<E>:PlayerPreferenceOf<E>{}
[Serializable]
public class PlayerPreferenceArrayBool:PlayerPreferenceArray<bool>{}
[Serializable]
public class PlayerPreferenceArrayInt:PlayerPreferenceArray<int>{}
[Serializable]
public class PlayerPreferenceArrayDateTime:PlayerPreferenceArray<DateTime>{}

/// <summary>
/// Names a field of a script in the scene; f is the object that field holds.
/// </summary>
[Serializable]
public class ScriptField<T>
{
	public MonoBehaviour script;
	public string field;
	public T f{get{return (T)script.GetType().GetField(this.field).GetValue(script);}}
}
[Serializable]
public class ScriptFieldPlayerPreferenceBool:ScriptField<PlayerPreferenceBool>{}
[Serializable]
public class ScriptFieldPlayerPreferenceDateTime:ScriptField<PlayerPreferenceDateTime>{}
[Serializable]
public class ScriptFieldPlayerPreferenceTransaction:ScriptField<PlayerPreferenceTransaction>{}
