/* Stand-in for the device's coredll.dll (the Windows CE system library), built as libcoredll.so
   beside HBSetup.exe so that Mono finds it for [DllImport("coredll.dll")]. It holds the one call
   the program makes; the device itself is not rebuilt. */
#include <string.h>

#define CSIDL_PROGRAMS 2

/* Writes the device's Programs folder into path for folder 2 and returns true; any other
   folder returns false. */
int SHGetSpecialFolderPath(void *hwndOwner, char *path, int folder, int create)
{
    if (folder != CSIDL_PROGRAMS)
    {
        return 0;
    }
    strcpy(path, "\\Windows\\Start Menu\\Programs");
    return 1;
}
