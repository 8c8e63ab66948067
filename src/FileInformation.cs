/*
 * Holds one file's name, write timestamp and size as plain fields.
 */
namespace Launcher_Update_L2
{
    class FileInformation
    {
        public string name;
        public long dateWrite;
        public double tamanho;
    }
}
