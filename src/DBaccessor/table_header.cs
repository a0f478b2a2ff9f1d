/*
 * Layout of one table as unsigned fields: its number and record size, the start and size or count
 * of its text area, table data, reltable and key table, name and group values, plus two 16-bit
 * fields.
 */
namespace DBaccessor {
public struct table_header
{
	public uint table_number;
	public uint table_recordsize;
	public uint textarea_start;
	public uint textarea_size;
	public uint tabledata_start;
	public uint tabledata_size;
	public uint reltable_start;
	public uint reltable_num;
	public uint keytable_start;
	public uint tablename;
	public uint groupname;
	public ushort reference;
	public ushort relocated;
}
}
