/*
 * Attachment types for logged communication: printout, photo, document, or word-processing
 * document. Value 3 is unused, so casting 3 yields an undefined value.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Job
{
    public enum DraCommunicationLoggingAttachmentType
    {
        [Description("Unbekannt")]
        Unknown = 0,

        [Description("Ausdruck")]
        PrintOut = 1,

        [Description("Foto")]
        Picture = 2,

        [Description("Dokument")]
        Document = 4,

        [Description("Textverarbeitungs Schriftstück")]
        WordProcessingDocument = 5
    }
}
