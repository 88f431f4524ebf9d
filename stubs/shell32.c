// Stand-in for the Windows shell's SHGetFileInfo: names a file's type from its extension, gives no icon.
#include <ctype.h>
#include <string.h>

typedef struct
{
    void *hIcon;
    int iIcon;
    unsigned int dwAttributes;
    char szDisplayName[260];
    char szTypeName[80];
} SHFILEINFO;

#define SHGFI_DISPLAYNAME 0x200
#define SHGFI_TYPENAME 0x400

static const char *file_name(const char *path)
{
    const char *name = path;
    for (const char *p = path; *p; p++)
    {
        if (*p == '/' || *p == '\\')
        {
            name = p + 1;
        }
    }
    return name;
}

int SHGetFileInfo(const char *path, unsigned int attrs, SHFILEINFO *psfi, unsigned int cb, int flags)
{
    (void)attrs;
    (void)cb;
    if (psfi == NULL)
    {
        return 0;
    }
    psfi->hIcon = NULL;
    psfi->iIcon = 0;
    const char *name = file_name(path ? path : "");
    if (flags & SHGFI_DISPLAYNAME)
    {
        strncpy(psfi->szDisplayName, name, sizeof(psfi->szDisplayName) - 1);
        psfi->szDisplayName[sizeof(psfi->szDisplayName) - 1] = '\0';
    }
    if (flags & SHGFI_TYPENAME)
    {
        const char *dot = strrchr(name, '.');
        size_t n = 0;
        if (dot != NULL && dot[1] != '\0')
        {
            for (const char *p = dot + 1; *p && n < sizeof(psfi->szTypeName) - 6; p++)
            {
                psfi->szTypeName[n++] = (char)toupper((unsigned char)*p);
            }
            psfi->szTypeName[n++] = ' ';
        }
        strcpy(psfi->szTypeName + n, "File");
    }
    return 1;
}
