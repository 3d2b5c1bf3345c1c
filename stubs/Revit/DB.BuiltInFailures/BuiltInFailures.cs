// Stand-in of the host's API (Autodesk.Revit.DB.BuiltInFailures): the failure definitions the
// add-in compares warnings against. Each id is a GUID derived from the failure's name, so every
// name has its own stable id.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Autodesk.Revit.DB
{
    public static class BuiltInFailures
    {
        private static FailureDefinitionId Make(string name)
        {
            // These ids are derived from the names only in this stub; they are not the GUIDs Revit
            // gives these failures, so they match only ids made here.
            using (MD5 md5 = MD5.Create())
                return new FailureDefinitionId(new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes("BuiltInFailures." + name))));
        }

        public static class EditingFailures
        {
            public static FailureDefinitionId BorrowElementsAtRisk { get; } = Make("BorrowElementsAtRisk");
            public static FailureDefinitionId CannotBorrowBusyContention { get; } = Make("CannotBorrowBusyContention");
            public static FailureDefinitionId CannotDeleteEditedElement { get; } = Make("CannotDeleteEditedElement");
            public static FailureDefinitionId CannotEditDeletedElements { get; } = Make("CannotEditDeletedElements");
            public static FailureDefinitionId CannotEditDeletedWorkset { get; } = Make("CannotEditDeletedWorkset");
            public static FailureDefinitionId CannotEditEditingElements { get; } = Make("CannotEditEditingElements");
            public static FailureDefinitionId DeleteElementsError { get; } = Make("DeleteElementsError");
            public static FailureDefinitionId HaveNoPermissionToEdit { get; } = Make("HaveNoPermissionToEdit");
        }

        public static class GeneralFailures
        {
            public static FailureDefinitionId TransactionFailed { get; } = Make("TransactionFailed");
        }

        public static class InaccurateFailures
        {
            public static FailureDefinitionId InaccurateLine { get; } = Make("InaccurateLine");
            public static FailureDefinitionId InaccurateSketchLine { get; } = Make("InaccurateSketchLine");
        }
    }
}
