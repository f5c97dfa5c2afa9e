/*
 * Kinds of listed entries: folders, a folder-up entry, file formats, classification and tag.
 * Implicit values run from 0 in declared order.
 */
namespace TaldaDor.Proxy.Dto.Commons
{
    public enum ObjectType
    {
        Folder,
        FolderUp,
        FileImg,
        FilePDF,
        FileTXT,
        FileWord,
        FileExcel,
        FilePowerPoint,
        FileUnknown,
        FileQuickTime,
        FileMultimedia,
        FileAutoCAD,
        FileOneNote,
        FilePSD,
        FileVisio,
        FileProject,
        FileMail,
        Classification,
        Tag
    }
}
