/*
 * Declares the QBXMLRP2 file-open mode enum, passed when a session on a company file begins.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop.QBXMLRP2
{
	[Guid("1BF2FE55-3BE7-44F7-AEC4-157814B73ADB")]
	[TypeIdentifier("4351618f-9059-4a79-b638-dcb8b97b3262", "Interop.QBXMLRP2.QBFileMode")]
	public enum QBFileMode
	{
		qbFileOpenSingleUser = 0,
		qbFileOpenMultiUser = 1,
		qbFileOpenDoNotCare = 2
	}
}
