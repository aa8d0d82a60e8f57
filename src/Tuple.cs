using System.Collections.Generic;

public class Tuple<T1, T2>
{
	public T1 Value1;
	public T2 Value2;

	public Tuple()
	{
	}

	public Tuple(T1 value1, T2 value2)
	{
		Value1 = value1;
		Value2 = value2;
	}

	public override bool Equals(object obj)
	{
		Tuple<T1, T2> other = obj as Tuple<T1, T2>;
		return other != null
			&& EqualityComparer<T1>.Default.Equals(Value1, other.Value1)
			&& EqualityComparer<T2>.Default.Equals(Value2, other.Value2);
	}

	public override int GetHashCode()
	{
		return EqualityComparer<T1>.Default.GetHashCode(Value1) * 31 + EqualityComparer<T2>.Default.GetHashCode(Value2);
	}
}

public class Tuple<T1, T2, T3>
{
	public T1 Value1;
	public T2 Value2;
	public T3 Value3;

	public Tuple()
	{
	}

	public Tuple(T1 value1, T2 value2, T3 value3)
	{
		Value1 = value1;
		Value2 = value2;
		Value3 = value3;
	}

	public override bool Equals(object obj)
	{
		Tuple<T1, T2, T3> other = obj as Tuple<T1, T2, T3>;
		return other != null
			&& EqualityComparer<T1>.Default.Equals(Value1, other.Value1)
			&& EqualityComparer<T2>.Default.Equals(Value2, other.Value2)
			&& EqualityComparer<T3>.Default.Equals(Value3, other.Value3);
	}

	public override int GetHashCode()
	{
		return (EqualityComparer<T1>.Default.GetHashCode(Value1) * 31 + EqualityComparer<T2>.Default.GetHashCode(Value2)) * 31
			+ EqualityComparer<T3>.Default.GetHashCode(Value3);
	}
}
