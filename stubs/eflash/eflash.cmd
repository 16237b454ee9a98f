@echo off
rem Stand-in for the maker's firmware flashing tool, which can't be had: it checks its arguments
rem (-i IP -m MAC file) and prints what it would send; it sends nothing.
setlocal
if /i not "%~1"=="-i" goto usage
if /i not "%~3"=="-m" goto usage
if "%~2"=="" goto usage
if "%~4"=="" goto usage
if "%~5"=="" goto usage
if not exist "%~5" (
    echo eflash: firmware file "%~5" not found
    exit /b 2
)
echo eflash stand-in: would send %~nx5 (%~z5 bytes) to IP %~2, MAC %~4
exit /b 0
:usage
echo usage: eflash -i IP -m MAC file
exit /b 1
