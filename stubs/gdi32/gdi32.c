/* Stand-in for Windows' gdi32.dll, so that SystemCapabilityService runs in the tests off Windows.
   There is no display driver here: CreateDC opens no device context, so GetRefreshRate falls back
   to 60 Hz. tests/Tests.csproj compiles it into the test output as libgdi32.dll.so. */
void *CreateDC(const void *driver, const void *device, const void *output, const void *initData)
{
    return 0;
}
