/*
 * Result types returned by operations: a completion flag with error messages, an insert variant
 * adding an id and a version flag, and two import-result shapes that pair a status with binaries
 * as a stream or a list.
 */
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    public class OperationResult
    {
        public bool IsCompleted { get; set; }
        public List<string> ErrorMessages { get; set; }

        public OperationResult()
        {
            // Created up front, so callers can add messages and read the list without a null
            // check.
            ErrorMessages = new List<string>();
        }
    }

    public class InsertOperationResult : OperationResult
    {
        public bool IsVersionInvalid { get; set; }
        public int Id { get; set; }
    }

    public class ImportBinariesOperationResultAsStream
    {
        public System.IO.Stream BinariesStream { get; set; }
        public ImportFileOperationStatus ImportBinariesOperationStatus { get; set; }
    }

    public class ImportBinariesOperationResultAsList
    {
        public IList<BinaryDetails> BinaryDetails { get; set; }
        public ImportFileOperationStatus ImportBinariesOperationStatus { get; set; }
    }
}
