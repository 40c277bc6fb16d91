/*
 * Binary reader contract: Open a stream, read element ids, types, numbers, names and values, then
 * Close.
 */
using System;
using System.IO;
using Polenter.Serialization.Core;
namespace Polenter.Serialization.Advanced.Binary
{
	public interface IBinaryReader
	{
		byte ReadElementId();

		Type ReadType();

		int ReadNumber();

		int[] ReadNumbers();

		string ReadName();

		object ReadValue(Type expectedType);

		void Open(Stream stream);

		void Close();
	}
}
