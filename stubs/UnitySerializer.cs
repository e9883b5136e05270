// Replaces the community UnitySerializer helper: only the vector members the game calls, each
// value a 4-byte float in the machine's byte order.
using System.Collections.Generic;
using UnityEngine;

public class UnitySerializer
{
	List<byte> bytes = new List<byte>();
	int read;

	public UnitySerializer()
	{
	}

	public UnitySerializer(byte[] data)
	{
		bytes.AddRange(data);
	}

	public byte[] ByteArray => bytes.ToArray();

	public void Serialize(Vector3 v)
	{
		foreach (float f in new[] { v.x, v.y, v.z })
		{
			bytes.AddRange(System.BitConverter.GetBytes(f));
		}
	}

	public Vector3 DeserializeVector3()
	{
		return new Vector3(NextFloat(), NextFloat(), NextFloat());
	}

	float NextFloat()
	{
		read += 4;
		return System.BitConverter.ToSingle(bytes.GetRange(read - 4, 4).ToArray(), 0);
	}
}
