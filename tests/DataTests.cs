using System;
using System.Collections.Generic;
using DBaccessor;
using Xunit;

public class DataTests
{
	static byte[] Files()
	{
		return TestData.ResourceFilesTable((132660, "title", "bg.bytes"), (7, "messages", "SystemMessage"), (8, null, "日本語"));
	}

	[Fact]
	public void TableAttachedFromBytesReadsBackByUid()
	{
		var files = new ResourceFiles_accessor();
		Assert.Equal(0, files.attach(Files()));

		Assert.Equal(3u, files.GetSize());
		Assert.Equal("title", files.get_assetBundleName(132660));
		Assert.Equal("bg.bytes", files[132660].fileName);
		Assert.Equal("SystemMessage", files.GetData(1).fileName);
		Assert.Equal("", files.get_assetBundleName(8));
		Assert.Equal("日本語", files.get_fileName(8));

		Assert.False(files.HasUIDRecord(9));
		Assert.Null(files[9].fileName);
		Assert.Throws<KeyNotFoundException>(() => files.get_fileName(9));
	}

	[Fact]
	public void ReattachReplacesTheRows()
	{
		var files = new ResourceFiles_accessor(Files());
		Assert.Equal(0, files.attach(TestData.ResourceFilesTable((9, "b", "f"))));

		Assert.True(files.HasUIDRecord(9));
		Assert.False(files.HasUIDRecord(7));
	}

	[Fact]
	public void HeaderPastTheEndOfTheBytesIsRefused()
	{
		byte[] bytes = Files();
		Array.Resize(ref bytes, 60);

		Assert.Equal(-2, new ResourceFiles_accessor().attach(bytes));
	}

	[Fact]
	public void DuplicateUidStopsTheAttach()
	{
		byte[] bytes = TestData.ResourceFilesTable((7, "a", "x"), (7, "b", "y"));

		Assert.Throws<ArgumentException>(() => new ResourceFiles_accessor().attach(bytes));
	}
}
