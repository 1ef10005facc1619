/* Stand-in for user32.dll's GetActiveWindow: no window of this process is active. */
void *GetActiveWindow(void)
{
    return 0;
}
