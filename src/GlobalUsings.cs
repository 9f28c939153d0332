global using LD60;
