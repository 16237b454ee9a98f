@echo off
rem Stand-in for the maker's firmware flashing tool, which can't be had: it checks its arguments
rem (-i IP -m MAC file) and prints what it would send; it sends nothing.
rem update1.bat starts it without CALL, so update1.bat's own lines after it don't run: it pauses
rem itself so that its output can be read.
setlocal
set rc=1
if /i not "%~1"=="-i" goto usage
if /i not "%~3"=="-m" goto usage
if "%~2"=="" goto usage
if "%~4"=="" goto usage
if "%~5"=="" goto usage
set rc=2
if not exist "%~5" (
    echo eflash: firmware file "%~5" not found
    goto end
)
set rc=0
echo eflash stand-in: would send %~nx5 (%~z5 bytes) to IP %~2, MAC %~4
goto end
:usage
echo usage: eflash -i IP -m MAC file
:end
pause
exit /b %rc%
