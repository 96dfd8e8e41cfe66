/// <summary>
/// An int whose observers are told every value set through v.
/// </summary>
[System.Serializable]
public class IntObservable
	:IObservable<int>
{
	int v_;
	System.Action<int> observers=delegate {};
	public int v
	{
		get{return v_;}
		set
		{
			v_=value;
			observers(value);
		}
	}
	public int Get()
	{
		return v_;
	}
	public void addObserver(System.Action<int> act)
	{
		observers+=act;
	}
	public void removeObserver(System.Action<int> act)
	{
		observers-=act;
	}
	public static implicit operator int(IntObservable o)
	{
		return o.v_;
	}
}
