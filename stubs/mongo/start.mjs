// Stand-in for a MongoDB server: starts CongoDB (a MongoDB wire-protocol server from the npm
// package @push.rocks/smartmongo) on 127.0.0.1:27017. Data is kept in memory only.
import { CongoServer } from './smartmongo/dist_ts/congodb/index.js';

const server = new CongoServer({ port: 27017, host: '127.0.0.1' });
await server.start();
console.log('MongoDB stand-in listening on 127.0.0.1:27017');
