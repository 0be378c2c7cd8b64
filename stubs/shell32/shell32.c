/* Stand-in for Windows' shell32.dll on Linux: Mono loads it as libshell32.so beside TorreNo.exe.
   Only the call that Program.Main makes; there is no taskbar grouping to set here. */
int SetCurrentProcessExplicitAppUserModelID(const void *appId) { (void)appId; return 0; }
