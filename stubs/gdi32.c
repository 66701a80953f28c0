/*
 * Stand-in for gdi32's DeleteObject, for Mono on Linux only.
 * Mono maps gdi32 to libgdiplus, which has no DeleteObject, so PluginMenuItem.Dispose would
 * throw EntryPointNotFoundException. The handle that Bitmap.GetHbitmap gives under Mono is a
 * bitmap made by libgdiplus's GdipCreateHBITMAPFromBitmap, and this releases it.
 * Built by the tests' project and mapped by Common.Plugin.Platform.dll.config beside it.
 */
extern int GdipDisposeImage(void *image);

int DeleteObject(void *hObject)
{
    return hObject != 0 && GdipDisposeImage(hObject) == 0;
}
