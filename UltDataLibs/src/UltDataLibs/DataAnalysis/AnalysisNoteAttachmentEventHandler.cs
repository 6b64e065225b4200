/*
 * Defines the handler signature that passes a sender and its note attachment data.
 */
using System.Runtime;

namespace UltDataLibs.DataAnalysis
{
    public delegate void AnalysisNoteAttachmentEventHandler(object sender, StructNoteAttachmentData data);
}
