/* Stand-in for the Windows shell (shell32.dll) as FolderBrowser calls it; there is no shell on
 * this machine. An ID list is the folder's path in this machine's home folder, or an empty path for
 * the shell's virtual folders. Browsing stands in for a user who accepts the start folder. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define BIF_RETURNONLYFSDIRS 0x1
#define E_INVALIDARG 0x80070057

typedef struct {
    void *hwndOwner;
    const char *pidlRoot;
    char *pszDisplayName;
    const char *lpszTitle;
    unsigned ulFlags;
    void *lpfn;
    void *lParam;
    int iImage;
} BROWSEINFO;

typedef struct IMalloc IMalloc;
typedef struct {
    int (*QueryInterface)(IMalloc *self, const void *iid, void **out);
    unsigned (*AddRef)(IMalloc *self);
    unsigned (*Release)(IMalloc *self);
    void *(*Alloc)(IMalloc *self, int size);
    void *(*Realloc)(IMalloc *self, void *p, int size);
    void (*Free)(IMalloc *self, void *p);
} IMallocVtbl;
struct IMalloc { const IMallocVtbl *vtbl; };

static int mallocQueryInterface(IMalloc *self, const void *iid, void **out) { *out = self; return 0; }
static unsigned mallocAddRef(IMalloc *self) { return 1; }
static unsigned mallocRelease(IMalloc *self) { return 1; }
static void *mallocAlloc(IMalloc *self, int size) { return malloc(size); }
static void *mallocRealloc(IMalloc *self, void *p, int size) { return realloc(p, size); }
static void mallocFree(IMalloc *self, void *p) { free(p); }
static const IMallocVtbl mallocVtbl = { mallocQueryInterface, mallocAddRef, mallocRelease,
                                        mallocAlloc, mallocRealloc, mallocFree };
static IMalloc shellMalloc = { &mallocVtbl };

/* CSIDL numbers; a NULL folder is one of the shell's virtual folders. */
static const struct { int csidl; const char *folder; } folders[] = {
    { 0, "Desktop" }, { 5, "Documents" }, { 6, "Favorites" }, { 8, "Recent" }, { 9, "SendTo" },
    { 11, "Start Menu" }, { 21, "Templates" }, { 39, "Pictures" },
    { 4, NULL }, { 17, NULL }, { 18, NULL }, { 49, NULL },
};

static unsigned lastFlags;
static char lastTitle[260];
static void *lastOwner;

int SHGetMalloc(IMalloc **out)
{
    *out = &shellMalloc;
    return 0;
}

int SHGetSpecialFolderLocation(void *owner, int csidl, char **pidl)
{
    const char *home = getenv("HOME") ? getenv("HOME") : "";
    size_t i;
    *pidl = NULL;
    for (i = 0; i < sizeof folders / sizeof folders[0]; i++) {
        if (folders[i].csidl != csidl)
            continue;
        *pidl = malloc(strlen(home) + 300);
        if (folders[i].folder)
            sprintf(*pidl, "%s/%s", home, folders[i].folder);
        else
            **pidl = 0;
        return 0;
    }
    return (int)E_INVALIDARG;
}

char *SHBrowseForFolder(BROWSEINFO *bi)
{
    const char *name = strrchr(bi->pidlRoot, '/');
    lastFlags = bi->ulFlags;
    lastOwner = bi->hwndOwner;
    snprintf(lastTitle, sizeof lastTitle, "%s", bi->lpszTitle ? bi->lpszTitle : "");
    /* A virtual folder can't be accepted when only file-system folders may be returned. */
    if (!*bi->pidlRoot && (bi->ulFlags & BIF_RETURNONLYFSDIRS))
        return NULL;
    if (bi->pszDisplayName)
        snprintf(bi->pszDisplayName, 260, "%s", name ? name + 1 : "");
    return strdup(bi->pidlRoot);
}

int SHGetPathFromIDList(const char *pidl, char *path)
{
    if (!*pidl)
        return 0;
    snprintf(path, 260, "%s", pidl);
    return 1;
}

/* For the tests: what the last browse call was handed. */
unsigned StubLastBrowse(char *title, int size, void **owner)
{
    snprintf(title, size, "%s", lastTitle);
    *owner = lastOwner;
    return lastFlags;
}
